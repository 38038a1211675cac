/*
 * Contract for widgets that show and hide, exposing Shown and four registrations for the started
 * and complete callbacks of each transition. Each registration takes preRemove, which is true
 * unless passed. The callback types, declared beside IPopoutSlider, receive a ShowableWidget.
 */
namespace Belvevik
{
    namespace Shared
    {
        namespace UI
        {
            namespace Widget
            {
                namespace API
                {
                    public interface IShowable
                    {
                        bool Shown { get; }

                        void Show();

                        void Hide();

                        void RegisterShowCompleteCallback(OnShowComplete showMethod, bool preRemove = true);
                        void RegisterHideCompleteCallback(OnHideComplete hideMethod, bool preRemove = true);

                        void RegisterShowStartedCallback(OnShowStarted showStartedMethod, bool preRemove = true);

                        void RegisterHideStartedCallback(OnHideStarted hideStartedMethod, bool preRemove = true);
                    }
                }
            }
        }
    }
}
