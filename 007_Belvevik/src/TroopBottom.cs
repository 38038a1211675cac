/*
 * Switches the bottom area of a troop tile between four layouts: nothing, a status label, an add
 * or remove button, or an assigned and reserve group. Both buttons forward clicks through onClick
 * with this component's GameObject. The text setters write only when the text changes, and the
 * status color setter also marks the label as changed.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Utility;

public class TroopBottom : MonoBehaviour {

   /// <summary>
   /// This is read only when state is set to Button, so it must be assigned before that to pick the
   /// green Add or grey Remove button. No shows neither button.
   /// </summary>
   public ButtonState CurrentButtonState;
   [SerializeField]
   private UIImageButton _buttonGrey;
   [SerializeField]
   private UIImageButton _buttonGreen;
   [SerializeField]
   private UILabel _buttonLabel;
   [SerializeField]
   private UILabel _statusLabel;
   [SerializeField]
   private GameObject _reserveAssignGroup;
   [SerializeField]
   private UILabel _reserveValue;
   [SerializeField]
   private UILabel _assignedValue;

   public UIEventListener.VoidDelegate onClick;

   private State _state = State.Button;

   private void Awake() {
      // Both buttons share one handler, so subscribers cannot tell which button was clicked.
      UIEventListener.Get(_buttonGrey.gameObject).onClick += HandleClick;
      UIEventListener.Get(_buttonGreen.gameObject).onClick += HandleClick;
   }

   private void HandleClick(GameObject go) {
      if (onClick != null) {
         onClick(gameObject);
      }
   }

   public void SetAssignReserveText(int assignAmmount, int reserveAmmount) {
      _reserveValue.text = string.Format(L10NUtils.Localize("troop_button_lower_assign"), assignAmmount);
      _assignedValue.text = string.Format(L10NUtils.Localize("troop_button_lower_reserve"), reserveAmmount);
   }

   public void SetStatusText(string text) {
      if (text != _statusLabel.text) {
         _statusLabel.text = text;
      }
      
   }

   public void SetButtonText(string text) {
      if (text != _buttonLabel.text) {
         _buttonLabel.text = text;
      }
   }

   /// <summary>
   /// Method is only here to make the changed color bypass the mark as changed in order to prevent rebatching errors
   /// </summary>
   public void SetBottomTextColor(Color color)
   {
      if (_statusLabel.color != color)
      {
         _statusLabel.color = color;
         _statusLabel.MarkAsChanged();
      }
   }

   /// <summary>
   /// Each state sets every part's visibility explicitly, so the result does not depend on the
   /// previous state. Assigning the same state again reapplies it, which refreshes the Button
   /// layout after CurrentButtonState changes.
   /// </summary>
   public State state {
      get { return _state; }
      set { 
         _state = value;
         switch (_state) {
            case State.Empty:
               _buttonLabel.gameObject.SetActive(false);
               _buttonGrey.gameObject.SetActive(false);
               _buttonGreen.gameObject.SetActive(false);
               _statusLabel.gameObject.SetActive(false);
               _reserveAssignGroup.SetActive(false);
               break;
            case State.Status:
               _buttonLabel.gameObject.SetActive(false);
               _buttonGrey.gameObject.SetActive(false);
               _buttonGreen.gameObject.SetActive(false);
               _statusLabel.gameObject.SetActive(true);
               _reserveAssignGroup.SetActive(false);
                break;
            // The button label stays visible even when CurrentButtonState is No and both buttons
            // are hidden.
            case State.Button:
               _buttonLabel.gameObject.SetActive(true);
               _buttonGrey.gameObject.SetActive(CurrentButtonState == ButtonState.Remove);
               _buttonGreen.gameObject.SetActive(CurrentButtonState == ButtonState.Add);
               _statusLabel.gameObject.SetActive(false);
               _reserveAssignGroup.SetActive(false);
               break;
            case State.AssignReserve:
               _buttonLabel.gameObject.SetActive(false);
               _buttonGrey.gameObject.SetActive(false);
               _buttonGreen.gameObject.SetActive(false);
               _statusLabel.gameObject.SetActive(false);
               _reserveAssignGroup.SetActive(true);
               break;
         }  
      }
   }

   /// <summary>
   /// The field starts as Button, but no visibility is applied until state is assigned.
   /// </summary>
   public enum State {
      Empty,
      Status,
      Button,
      AssignReserve
   }

   public enum ButtonState {
      No,
      Add,
      Remove
   }


}
