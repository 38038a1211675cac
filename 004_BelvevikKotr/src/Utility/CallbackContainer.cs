/*
 * Bundles a success callback typed by CallbackType with an error callback; both are set in the
 * constructor and cannot be reassigned from outside.
 */
#region Namespaces


#endregion

namespace Belvevik.Kotr.Utility
{
    public class CallbackContainer<CallbackType>
    {
        public CallbackContainer(OnSuccess<CallbackType> success, OnError error)
        {
            OnSuccess = success;
            OnError = error;
        }

        public OnSuccess<CallbackType> OnSuccess { get; private set; }

        public OnError OnError { get; private set; }
    }
}
