/*
 * Defines the chat screen view. Typed text leaves through a registered OnSubmitText handler, new
 * messages arrive as ChatAction lists, and ChatRoomState names four rooms.
 */
using Belvevik.Kotr.View.Chat.Mediators;
using System.Collections.Generic;

namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace Chat
            {
                namespace UI
                {
                    namespace API
                    {
                        public enum ChatRoomState
                        {
                            Global,
                            Fuedal,
                            Regional,
                            Friends
                        }

                        public delegate void OnSubmitText(string text);
                        public interface IChatScreen
                        {
                            void RegisterSubmitTextHandler(OnSubmitText callback);

                            /// <summary>
                            /// Takes a List of ChatAction, so one call can deliver several
                            /// messages.
                            /// </summary>
                            void UpdateChatMessages(List<ChatAction> newMessages);

                            /// <summary>
                            /// showButton is optional and is false unless the caller passes it.
                            /// </summary>
                            void ServiceIsActive(bool isActive, bool showButton = false);

                            void ClearChatMessages();
                        }
                    }
                }
            }
        }
    }
}
