/*
 * Defines the data and widget for one row of the alliance list leaderboard. AllianceRowData
 * carries each alliance's size, holdings and a view-members callback; AllianceRow turns it into
 * extra columns. CreateUniqueWidgets adds a divider plus text column for size, realms held,
 * shrines and battle score, then a view-members button; SetData and UpdateData both fill those
 * columns through SetupPlusUnique. Every column is registered in both the unselected and selected
 * combo lists with a flag: the battle score gets false only in the selected list and the button
 * false only in the unselected list. Clicking the button passes the row id to the callback once
 * alliance info has arrived.
 */
using UnityEngine;
using Utilities = Belvevik.Shared.Utility.Utilities;
using L10NUtils = Belvevik.Shared.Utility.Locale.L10NUtils;

public class AllianceRowData : LeaderboardRowData
{
	public LeaderboardsScreen.OnViewMembersPressedDelegate viewMembersCallback;
	public int currentSize;
	public int maxSize;
	public int realmsHeld;
	public string heldTime;
	public long shinesHeld;
	public bool gotAllianceInfo;

	/// <summary>
	/// Defaults leave gotAllianceInfo false and the callback null, so the button on a new row does
	/// nothing until data says otherwise.
	/// </summary>
	public AllianceRowData() : base()
	{
		viewMembersCallback = null;
		currentSize = 0;
		maxSize = 0;
		realmsHeld = 0;
		heldTime = string.Empty;
		shinesHeld = 0;
		gotAllianceInfo = false;
	}
}

public class AllianceRow : LeaderboardRow
{
	private SingleLineTextWidget _sizeWidget;
	private SingleLineTextWidget _realmsHeldWidget;
	private SingleLineTextWidget _realmsTimeWidget;
	private SingleLineTextWidget _shrinesWidget;
	private SingleLineTextWidget _battleWidget;
	private LeaderboardsScreen.OnViewMembersPressedDelegate _viewMembersCallback;
	private bool _gotAllianceInfo;

	public override void Init()
	{
		base.Init();
		this._careThatIsPlayer = false;
	}

	/// <summary>
	/// First fill and later updates share one path, so both set every column.
	/// </summary>
	public override void SetData(object data)
	{
		UpdateData(data);
	}

	public override void UpdateData(object data)
	{
		// Data must be an AllianceRowData; any other type fails the cast with
		// InvalidCastException.
		SetupPlusUnique((AllianceRowData)data);
	}

	private void SetupPlusUnique(AllianceRowData data)
	{
		// Base Setup fills the shared columns first. currentSize and maxSize are the first and
		// second arguments of the localized size format; realms, shrines and score are shown as
		// localized numbers, the score aligned top-right.
		this.Setup(data);

		this._viewMembersCallback = data.viewMembersCallback;
		this._sizeWidget.SetLabelText(string.Format(L10NUtils.Localize("leaderboards_alliance_size"),
			data.currentSize, data.maxSize), UIWidget.Pivot.Center, 77, UnityEngine.Color.white);
		this._realmsHeldWidget.SetLabelText(L10NUtils.LocalizeNumber(data.realmsHeld), UIWidget.Pivot.Center, 70, UnityEngine.Color.white);
		this._shrinesWidget.SetLabelText(L10NUtils.LocalizeNumber(data.shinesHeld), UIWidget.Pivot.Center, 70, UnityEngine.Color.white);
		this._battleWidget.SetLabelText(L10NUtils.LocalizeNumber(data.score), UIWidget.Pivot.TopRight, 90, UnityEngine.Color.white);
		// Kept so the click handler can refuse clicks before alliance info exists.
		this._gotAllianceInfo = data.gotAllianceInfo;
	}

	/// <summary>
	/// Ignored when no callback is set or gotAllianceInfo is false; otherwise the row's id is
	/// passed on.
	/// </summary>
	private void ViewMembersClicked(GameObject button)
	{
		if (this._viewMembersCallback != null && this._gotAllianceInfo)
		{
			this._viewMembersCallback(this.RowId);
		}
	}

	/// <summary>
	/// The level display is turned off. Each text column follows its own divider, and widths are 80
	/// for size, realms and shrines and 105 for the battle score.
	/// </summary>
	protected override void CreateUniqueWidgets()
	{
		this._playerLevelWidget.UseLevel = false;

		GameObject go = this.AddDivider();
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));

		this._sizeWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		this._sizeWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
		this._colItems.Add(_sizeWidget.gameObject);
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._sizeWidget.gameObject, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._sizeWidget.gameObject, true));

		go = this.AddDivider();
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));

		this._realmsHeldWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		this._realmsHeldWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
		this._colItems.Add(this._realmsHeldWidget.gameObject);
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._realmsHeldWidget.gameObject, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._realmsHeldWidget.gameObject, true));

		go = this.AddDivider();
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));

		this._shrinesWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		this._shrinesWidget.Init(new Rect(0, 0, 80, 50), 7, -14);
		this._colItems.Add(this._shrinesWidget.gameObject);
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._shrinesWidget.gameObject, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._shrinesWidget.gameObject, true));
		
		go = this.AddDivider();
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(go, true));

		this._battleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
		this._battleWidget.Init(new Rect(0, 0, 105, 50), 7, -14);
		this._colItems.Add(this._battleWidget.gameObject);
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._battleWidget.gameObject, true));
		// Battle score is the only text column flagged false in the selected list.
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._battleWidget.gameObject, false));

		this._buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
		this._buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_MEMBERS;
		this._buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_members_button");
		this._buttonWidget.GetEventListener().onClick += this.ViewMembersClicked;
		this._colItems.Add(this._buttonWidget.gameObject);
		// Flags here are the reverse of the battle score's: false when unselected, true when
		// selected.
		this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, false));
		this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, true));
	}
}
