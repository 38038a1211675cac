/*
 * Displays one queue slot as a row whose state decides what is shown. An idle row shows a message;
 * a running item shows time left, progress and a speed-up button; a finished item shows a collect
 * button. Awake creates the speed-up button in code and puts the row in the IDLE state. SetData
 * then switches state, fills the labels and sets up both buttons' tutorial handlers, while
 * UpdateSlot refreshes only the timer values. LocaleKey forms every localization key the row
 * reads.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System;

namespace Belvevik.Kotr.View.Shared.UI.Queues {
	public class BuildSlotRow : MonoBehaviour {

		//SERIALIZED FIELDS
		[SerializeField] private UIPanel _panel;
		[SerializeField] private UIDragPanelContents _dragPanelContents;
		[SerializeField] private UISprite _iconSprite;
		[SerializeField] private UILabel _labelOne;
		[SerializeField] private UILabel _labelTwo;
		[SerializeField] private SimpleProgressBar _progressBar;
		[SerializeField] private UINetworkImageButton _collectButton;
        [SerializeField]
        private UILabel _speedUpButtonLabel;

		[SerializeField]
		private BaseTutorialStateHandler _collectTutorialHandler;
		private BaseTutorialStateHandler _speedupTutorialHandler;
		//END SERIALIZED FIELDS

		private PremiumButton _speedUpButton;

		void Awake()
		{
			// The speed-up button is created here at a fixed local offset of 234, -30, and its
			// tutorial handler is taken from that instance.
			_speedUpButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true).GetComponent<PremiumButton>();
			_speedUpButton.transform.localPosition = new Vector3(234, -30, 0);
			_speedUpButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
			_speedupTutorialHandler = _speedUpButton.GetComponent<BaseTutorialStateHandler>();
			SetState(SlotRowState.IDLE);
		}

		public string IconName {
			set {
				// A null or empty name hides the icon. A non-empty name only swaps the sprite and
				// leaves the icon's active state unchanged.
				if(string.IsNullOrEmpty(value))
					_iconSprite.gameObject.SetActive(false);
				else
					Utilities.ChangeSprite(_iconSprite, value);
			}
		}

		public string LocaleKey { get; set; }
		public int Id { get; private set; }
		public int CurrentGoldCost { get; private set; }
		public QueueWindow.BuildType ItemType { get; set; }
		private SlotRowState _state = SlotRowState.IDLE;

		string GetTimeKey() {
			// With LocaleKey build this gives queue_build_time_label, and the other key methods
			// follow the same pattern.
			return string.Format("queue_{0}_time_label", LocaleKey);
		}
		string GetIdleOneKey() {
			return string.Format("queue_{0}_idle_one_label", LocaleKey);
		}
		string GetIdleTwoKey() {
			return string.Format("queue_{0}_idle_two_label", LocaleKey);
		}
		string GetCollectKey() {
			return string.Format("queue_{0}_collect_label", LocaleKey);
		}

		public void SetData(BuildSlotRowData data) {
			// State is applied first, so visibility and colours are right before the labels are
			// filled.
			SetState(data.state);
			// A different id means the row now shows another item, so both buttons are reset
			// through ClearButtonsOnComplete before the new id is stored. Id starts at 0, so first
			// data with id 0 does not reset them.
			if(Id != data.id)
			{
				ClearButtonsOnComplete();
			}
			Id = data.id;

			// The column reports this stored cost on a speed-up click. UpdateSlot changes the
			// button's shown value but not this property.
			CurrentGoldCost = data.speedupCost;
				if(_state == SlotRowState.IN_PROGRESS) {
				
					_labelOne.text = data.title.ToUpperDigit();
					UpdateSlot(data);
				}
				else if(_state == SlotRowState.TO_COLLECT) {
					_labelOne.text = data.title.ToUpperDigit();
					_labelTwo.text = L10NUtils.Localize(GetCollectKey());
				}
				else {

                    _labelOne.text = L10NUtils.Localize(GetIdleOneKey());
                    _labelTwo.text = L10NUtils.Localize(GetIdleTwoKey());
                }
			// Both tutorial handlers are reconfigured on every call with the current LocaleKey and
			// then marked ready to register.
			_collectTutorialHandler.FieldName = "tut_queue_collect_button";
			_collectTutorialHandler.AdditionalInfo = LocaleKey;
			_collectTutorialHandler.Value = null;
			_collectTutorialHandler.ReadyToRegister = true;

			_speedupTutorialHandler.FieldName = "tut_queue_speedup_button";
			_speedupTutorialHandler.AdditionalInfo = LocaleKey;
			_speedupTutorialHandler.Value = null;
			_speedupTutorialHandler.ReadyToRegister = true;

		}

		public void ClearButtonsOnComplete()
		{
			OnSpeedupEventComplete();
			OnCollectEventComplete();
		}

		public void UpdateSlot(BuildSlotRowData data) {
			// Outside IN_PROGRESS this call has no effect.
			if (_state == SlotRowState.IN_PROGRESS) {
				
				// The localized time label serves as a format string, with the localized remaining
				// time as its only argument.
				_labelTwo.text = string.Format(L10NUtils.Localize(GetTimeKey()), L10NUtils.LocalizeTime(data.timeRemainingMillis));
				_progressBar.Progress = data.progress;
				_speedUpButton.PremiumValue = data.speedupCost;

			}
		}

		public UIEventListener GetCollectEventListener() {
			return UIEventListener.Get(_collectButton.gameObject);
		}

		public PremiumButton GetSpeedupEventListener() {
			return _speedUpButton;
		}

		public void OnCollectEventComplete() {
			_collectButton.OnNetworkActivityComplete();
		}

		public void OnSpeedupEventComplete() {
			_speedUpButton.ResetButton();
		}


		void SetState(SlotRowState state) {
			_state = state;
			//Set visibility of parts
			_progressBar.gameObject.SetActive(_state == SlotRowState.IN_PROGRESS);
			_speedUpButton.gameObject.SetActive(_state == SlotRowState.IN_PROGRESS);
			_collectButton.gameObject.SetActive(_state == SlotRowState.TO_COLLECT);

			//Change color of text
			if(_state == SlotRowState.TO_COLLECT) {
				_labelOne.color = Utilities.KOTR_Green_Color;
				_labelTwo.color = Utilities.KOTR_Green_Color;
			}
			else if(_state == SlotRowState.IN_PROGRESS) {
				_labelOne.color = Color.white;
				_labelTwo.color = Utilities.KOTR_Grey_Color;
			}
			else {
				_labelOne.color = Utilities.KOTR_Grey_Color;
				_labelTwo.color = Utilities.KOTR_Grey_Color;
			}
		}

		public void SetParentPanel(UIPanel panel, UIDraggablePanel dragPanel) {
			// Cascading clipping to the given panel and forwarding drags lets the row be clipped
			// and scrolled along with the parent draggable panel.
			_panel.cascadeClipping = true;
			_panel.parentClippingPanel = panel;
			_dragPanelContents.draggablePanel = dragPanel;	
			_speedUpButton.SetClippingPanel(panel);
		}
	}
}
