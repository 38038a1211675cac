/*
 * Exception for a failed UI asset load, offering a default message, a caller's message, or a
 * message wrapping the underlying exception.
 */
using System;

namespace Belvevik.StateManager.Client.Exceptions {
    public class UIAssetLoadException : Exception {
        public UIAssetLoadException()
            : base("Error occurred loading asset") {
        }

        public UIAssetLoadException(string message)
            : base(message) {
        }

        public UIAssetLoadException(string message, Exception inner)
            : base(message, inner) {
        }
    }
}
