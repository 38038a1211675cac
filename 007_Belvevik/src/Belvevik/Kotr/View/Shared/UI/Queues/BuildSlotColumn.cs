/*
 * Builds and manages one vertical column of queue slot rows inside a DigitWidgetContainer, and
 * picks the header button's sprites from the column type. InitSlots rebuilds the whole column from
 * prefabs, and GetSlot hands out rows, growing the column by one when asked past its end. Clicks
 * on a row's buttons are sent to the registered speed-up and collect callbacks, together with the
 * row's Id and the column type. Rows copy their locale key from SlotType when they are created, so
 * a later change of SlotType does not reach existing rows.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using System;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
namespace Belvevik.Kotr.View.Shared.UI.Queues {
	public class BuildSlotColumn : MonoBehaviour {
		//PUBLIC VARIABLES
		public static string ICON_NAME = "icon_26px_{0}";
		public static string BLUE_ICON_NAME = "icon_26px_{0}_highlighted";
		//END PUBLIC VARIABLES
		//SERIALIZED FIELDS
		[SerializeField] private UIImageButton _button;
		[SerializeField] private DigitWidgetContainer _column;
		[SerializeField] private UISprite _bg;
		//END SERIALIZED FIELDS
		//PRIVATE
		private UIScaleToEnclosure _bgScaler;
		private bool _awaitingReposition;
		const float QUEUE_TIME_OUT = 1.5f;
		public QueueMessageHolder QueueMessageHolder;
        private List<BuildSlotRow> _slots;
		private OnSpeedupSlot _onSpeedupSlot;
		private OnCollectNowSlot _onCollectNowSlot;
		//END PRIVATE
		private BuildColumnType _slotType = BuildColumnType.BUILD;
		public BuildColumnType SlotType
		{
			get { return _slotType;}
			set
			{
				_slotType = value;
				// The enum name is lower-cased into the sprite names. For example, BUILD gives
				// icon_26px_build for normal and icon_26px_build_highlighted for both hover and
				// pressed.
				string s = Enum.GetName(typeof(BuildColumnType), _slotType).ToLower();
				SetButtonSprites(string.Format(ICON_NAME, s), string.Format(BLUE_ICON_NAME, s), string.Format(BLUE_ICON_NAME, s));
			}
		}

		public void ForceReposition()
		{
			_column.ForceReposition();
		}

		void Awake() {
			// Runs the SlotType setter so the button sprites match the default BUILD type from the
			// start.
			SlotType = BuildColumnType.BUILD;
			_slots = new List<BuildSlotRow>();
		}

		void LateUpdate() {
			// While the flag is set, the layout is forced again on every LateUpdate, after other
			// scripts have changed widgets during Update.
			if (_awaitingReposition)
				_column.ForceReposition();
		}

		GameObject CreateDivider()
		{
			Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
			divider.SizePixelSize(321, 1, false, 321, Divider.FivePointPivot.Left);
			return divider.gameObject;
		}

		GameObject CreatePadding(int height)
		{
			PaddingWidget pad = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
			pad.PaddingWidthHeight = new Vector2(321, height);
			return pad.gameObject;
		}

		void OnCollectClick(GameObject go) {
			if (_onCollectNowSlot != null)
			{
				// The row component is looked up on the clicked object's parent, so the button
				// must be a direct child of its row.
				var row = go.transform.parent.GetComponent<BuildSlotRow>();
				_onCollectNowSlot(row.Id, SlotType);
			}
		}

		void OnSpeedupClick(GameObject go) {
			if (_onSpeedupSlot != null)
			{
				var row = go.transform.parent.GetComponent<BuildSlotRow>();
				// CurrentGoldCost is the cost stored by the row's last SetData call.
				_onSpeedupSlot(row.Id, row.CurrentGoldCost, SlotType);
			}
		}

		void SetButtonSprites(string normal, string hover, string pressed) {
			_button.normalSprite = normal;
			_button.hoverSprite = hover;
			_button.pressedSprite = pressed;
			Utilities.ChangeSprite(_button.target, normal);
		}

		public void InitSlots(int maxSlots) {
			// Both callbacks are dropped here, so any Register calls must come after InitSlots.
			_onSpeedupSlot = null;
			_onCollectNowSlot = null;
			_slots.Clear();
			_column.ClearWidgets();
			Utilities.DestroyChildren(_column.gameObject);

			// Zero leaves the column empty and does not request a reposition.
			if(maxSlots == 0)
				return;

			List<GameObject> widgets = new List<GameObject>(maxSlots);
		
			// Each row is followed by 9 pixels of padding, and a divider separates rows but does
			// not follow the last one. Three slots give row, pad, divider, row, pad, divider, row,
			// pad.
			for (int i = 0; i < maxSlots; i++) {

				BuildSlotRow slot = CreateSlotRow();
				_slots.Add(slot);
				widgets.Add(slot.gameObject);
				widgets.Add(CreatePadding(9));
				if (i != maxSlots - 1) {
					widgets.Add(CreateDivider());
				}
			}
			_column.AddWidgetsInOrder(widgets);
			_awaitingReposition = true;
		}
		public BuildSlotRow GetSlot(int index) {
			// An index past the end adds exactly one row. With two rows, asking for index 5
			// returns a new row that sits at index 2. The new row goes after a divider and is laid
			// out at once.
			if(index >= _slots.Count) {
				
				var list = new List<GameObject>(3);
				BuildSlotRow slot = CreateSlotRow();
				_slots.Add(slot);
				list.Add(CreateDivider());
				list.Add(slot.gameObject);
				list.Add(CreatePadding(9));
				_column.AddWidgetsInOrder(list);
				_column.ForceReposition();
				return slot;
			}
			return _slots[index];
		}

		BuildSlotRow CreateSlotRow() {
			BuildSlotRow slot = Utilities.InstantiatePrefab("BuildSlotRow").GetComponent<BuildSlotRow>();
			slot.LocaleKey = Enum.GetName(typeof(BuildColumnType), SlotType).ToLower();
			// Removing the handler before adding it keeps each handler attached only once per row.
			slot.GetSpeedupEventListener().OnClick -= OnSpeedupClick;
			slot.GetSpeedupEventListener().OnClick += OnSpeedupClick;
			slot.GetCollectEventListener().onClick -= OnCollectClick;
			slot.GetCollectEventListener().onClick += OnCollectClick;
			return slot;
		}

		public void RegisterCollectRowClick(OnCollectNowSlot callback)
		{
			// Unregistering first keeps the same callback from being invoked twice for one click.
			UnregisterCollectRowClick(callback);
			_onCollectNowSlot += callback;
		}

		public void UnregisterCollectRowClick(OnCollectNowSlot callback)
		{
			_onCollectNowSlot -= callback;
		}

		public void RegisterSpeedupRowClick(OnSpeedupSlot callback)
		{
			UnregisterSpeedupRowClick(callback);
			_onSpeedupSlot += callback;
		}

		public void UnregisterSpeedupRowClick(OnSpeedupSlot callback)
		{
			_onSpeedupSlot -= callback;
		}

		public UIEventListener GetButtonEventListener() {
			return UIEventListener.Get(_button.gameObject);
		}

		public void ShowQueueMessageHolder(bool oneLine, string text) {
			if(QueueMessageHolder != null)
			{
				QueueMessageHolder.gameObject.SetActive(true);
				QueueMessageHolder.Show(oneLine, text);
				// Each call schedules another hide, and the first hide to run cancels any that are
				// still pending. A show at 0 s and another at 1 s therefore both end at 1.5 s.
				Invoke("HideQueueMessageHolder", QUEUE_TIME_OUT);
			}
		}

		public void HideQueueMessageHolder() {
			try {
				if(IsInvoking("HideQueueMessageHolder"))
					CancelInvoke("HideQueueMessageHolder");
			}
			catch(Exception ex)
			{
				// A failure here is only logged, so the holder is still deactivated below.
				Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke HideQueueMessageHolder (msg: {0})", ex.Message));
			}
			if(QueueMessageHolder != null)
				QueueMessageHolder.gameObject.SetActive(false);
		}
	}
}
