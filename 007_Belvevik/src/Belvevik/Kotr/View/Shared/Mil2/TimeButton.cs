/*
 * Groups a network image button with a time label so they act as one control. Callers set the
 * remaining time, the button caption and visibility, and reach the button, its event listener and
 * a tutorial handler through accessors. Network activity completion is passed straight on to the
 * button.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2 {
   public class TimeButton : MonoBehaviour {
      [SerializeField]
      private UINetworkImageButton _button;
      [SerializeField]
      private UILabel _timeLabel;
      [SerializeField]
      private BaseTutorialStateHandler _tutorialHandler;

      public BaseTutorialStateHandler TutorialHandler {
         get { return _tutorialHandler; }
      }

      public UINetworkImageButton GetButton() {
         return _button;
      }

      public void SetTimeRemaining(long millis) {
         _timeLabel.text = L10NUtils.LocalizeTime(millis, false);
      }

      public UIEventListener GetEventListener() {
         return _button.gameObject.GetComponent<UIEventListener>();
      }

      public void SetButtonText(string text) {
         _button._label.text = text;
      }

      public void NotifyNetworkActivityComplete() {
         _button.OnNetworkActivityComplete();
      }

      /// <summary>
      /// Toggles the button and time label GameObjects together, so both end up with the same
      /// visibility.
      /// </summary>
      public void SetEnabled(bool enabled) {
         _button.gameObject.SetActive(enabled);
         _timeLabel.gameObject.SetActive(enabled);
      }
   }
}
