/*
 * Wraps a title label and a confirm and a cancel button, handing out each button's UIEventListener
 * so callers attach their own click handlers. SetActiveState switches the two button components on
 * or off, and NotifyNetworkActivityComplete passes the completion signal to the confirm button,
 * the only network-aware one.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	public class ConfirmCancelWidget : MonoBehaviour 
	{
        [SerializeField]
        private UILabel _title;
        [SerializeField] 
        private UINetworkImageButton _confirmButton;
        [SerializeField] 
        private UIImageButton _cancelButton;
		
        public void SetTitle(string text)
        {
            _title.text = text;
        }

        public UIEventListener GetConfirmEventListener()
        {
            return _confirmButton.GetComponent<UIEventListener>();
        }

        public UIEventListener GetCancelEventListener()
        {
            return _cancelButton.GetComponent<UIEventListener>();
        }

        public void SetActiveState(bool cancelActive, bool confirmActive)
        {
            // Only the button components are toggled; their GameObjects stay active and visible.
            _cancelButton.enabled = cancelActive;
            _confirmButton.enabled = confirmActive;
        }

        public void NotifyNetworkActivityComplete()
        {
            _confirmButton.OnNetworkActivityComplete();
        }
    }
}
