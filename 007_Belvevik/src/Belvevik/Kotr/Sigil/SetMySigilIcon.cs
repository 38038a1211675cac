/*
 * Keeps this component subscribed to the sigil manager's player-sigil-changed event from Awake
 * until OnDestroy, and runs the handler once at wake when player sigil rendering is already
 * available, so the first update does not wait for the event.
 */
using Belvevik.Kotr.Services;
using UnityEngine;


namespace Belvevik.Kotr.Sigil
{

    public class SetMySigilIcon : MonoBehaviour
    {
        const string _SigilIconSlotName = "0";

        private SigilManager _sigilManager;

        void Awake()
        {
            _sigilManager = ClientSingleton.Instance.SigilManager;
            // Removing the handler before adding it keeps at most one subscription for this
            // instance.
            _sigilManager.OnPlayerSigilChanged -= OnPlayerSigilUpdated;
            _sigilManager.OnPlayerSigilChanged += OnPlayerSigilUpdated;

            if (_sigilManager.IsPlayerSigilRenderingAvailable)
            {
                OnPlayerSigilUpdated();
            }
        }

        public void OnPlayerSigilUpdated()
        {
            var s = GetComponent<UISprite>();

            if (s == null)
            {
                return;
            }
        }

        void OnDestroy()
        {
            // Unsubscribing here stops the long-lived manager from calling into a destroyed
            // component.
            _sigilManager.OnPlayerSigilChanged -= OnPlayerSigilUpdated;
        }
    }

}
