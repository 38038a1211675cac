/*
 * Describes one chat message. The constructor sets every value and works out three flags from the
 * sender name, and the protected setters keep the values read-only outside the class hierarchy.
 */
using System;
using UnityEngine;

namespace Belvevik.Kotr.View.Chat.Mediators
{
    public class ChatAction
    {

        public ChatAction(String senderName, String currentPlayerName, String senderUserId, long serverTimestamp, String message, String raceId, bool isPrivateMessage = false)
        {
            SenderName = senderName;
            CurrentPlayerName = currentPlayerName;
            // The comparison is exact. A null senderName throws here, while a null
            // currentPlayerName only makes the result false.
            IsOwnMessage = SenderName.Equals(CurrentPlayerName);
            // Moderator status depends only on the sender name starting with the "[MOD]" prefix,
            // so any name with that prefix is flagged.
            IsModerator = SenderName.StartsWith("[MOD]");
            SenderUserId = senderUserId;
            ServerTimestamp = serverTimestamp;
            Message = message;
            RaceId = raceId;
            IsPrivateMessage = isPrivateMessage;
        }

        public String SenderName { get; protected set; }
        public String CurrentPlayerName { get; protected set; }
        public String SenderUserId { get; protected set; }
        public long ServerTimestamp { get; protected set; }
        public String Message { get; protected set; }
        public String RaceId { get; protected set; }
        public bool IsModerator { get; protected set; }
        public bool IsOwnMessage { get; protected set; }
        public bool IsPrivateMessage { get; protected set; }
    }
}
