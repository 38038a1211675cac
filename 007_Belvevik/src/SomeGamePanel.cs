/*
 * Builds a row of four DigitWidgetContainer columns from prefabs on start. The columns hold
 * coloured test squares, a padding spacer, a placeholder widget, a clipped panel and dividers.
 * Every three seconds it flips between two modes. Each flip hides one of the first and third
 * columns and shows the rest, and the row's deferred reposition animates the change.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Shared.Utility;

public class SomeGamePanel : MonoBehaviour {

	public enum ViewMode
	{
		ShowingCommander,
		ShowingTroop
	}

	[SerializeField] private DigitWidgetContainer _row;
	/// <summary>
	/// Named columns kept so SetMode can show or hide them inside _row.
	/// </summary>
	private DigitWidgetContainer _commanderCol, _armyCol, _troopCol, _statsCol;

    private GameObject _redSquare, _greenSquare, _blueSquare;

	private ViewMode _mode;

	// Use this for initialization
	void Start () {

		// Holds the finished columns for _row, while widgets is refilled for each column.
		var colWidgets = new List<GameObject>();
		var widgets = new List<GameObject>();

        var textSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        textSquare.GetComponentInChildren<UISprite>().color = Color.black;
        widgets.Add(textSquare);

        textSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        textSquare.GetComponentInChildren<UISprite>().color = Color.red;
        widgets.Add(textSquare);

        var lbl = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
        // A 1 by 60 spacer adds a 60-pixel vertical gap in the column.
        lbl.PaddingWidthHeight = new Vector2(1, 60);
        widgets.Add(lbl.gameObject);

        var comingSoon = Utilities.InstantiatePrefab("ComingSoonWidget").GetComponent<ComingSoonWidget>();
        comingSoon.SetSize(100, 50, "Some text to Show");
        widgets.Add(comingSoon.gameObject);

		var blackPanel = Utilities.InstantiatePrefab("PanelTestWidget");
		widgets.Add(blackPanel);
		
		var div = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		// The divider is 100 wide, centred within a 200 span, which places it at x 50.
		div.SizePixelSize(100, 2, false, 200, Divider.FivePointPivot.Center);
		widgets.Add(div.gameObject);

		var yellowSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        yellowSquare.GetComponentInChildren<UISprite>().color = Color.black;
		widgets.Add(yellowSquare);

		_commanderCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();

		// AddWidgetsInOrder copies the entries into its own list, so clearing widgets afterwards
		// does not empty the column.
		_commanderCol.AddWidgetsInOrder(widgets);
        _commanderCol.name = "commanderCol";

		colWidgets.Add(_commanderCol.gameObject);

		widgets.Clear();

        _redSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        _redSquare.GetComponentInChildren<UISprite>().color = Color.red;
        // Only the child sprite is scaled, not the square's root transform.
        _redSquare.GetComponentInChildren<UISprite>().gameObject.transform.localScale = new Vector3(100, 100, 1);

		widgets.Add(_redSquare);
		
		_greenSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        _greenSquare.GetComponentInChildren<UISprite>().color = Color.green;
        _greenSquare.GetComponentInChildren<UISprite>().gameObject.transform.localScale = new Vector3(100, 100, 1);
		widgets.Add(_greenSquare);

		_blueSquare = Utilities.InstantiatePrefab("ColourTestSquare");
        _blueSquare.GetComponentInChildren<UISprite>().color = Color.blue;
        _blueSquare.GetComponentInChildren<UISprite>().gameObject.transform.localScale = new Vector3(100, 100, 1);
		widgets.Add(_blueSquare);

		_armyCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
		
		_armyCol.AddWidgetsInOrder(widgets);
        _armyCol.name = "armyCol";
		
		colWidgets.Add(_armyCol.gameObject);
		
		widgets.Clear();

		// The cyan, yellow, magenta and black squares, plus two dividers, fill the column that
		// SetMode hides in ShowingCommander.
		var lol = Utilities.InstantiatePrefab("ColourTestSquare");
        lol.GetComponentInChildren<UISprite>().color = Color.cyan;
		widgets.Add(lol);

		lol = Utilities.InstantiatePrefab("ColourTestSquare");
        lol.GetComponentInChildren<UISprite>().color = Color.yellow;
		widgets.Add(lol);

		var div2 = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		// A 150-wide divider centred within 300 lands at x 75.
		div2.SizePixelSize(150, 2, false, 300, Divider.FivePointPivot.Center);
		widgets.Add(div2.gameObject);

		lol = Utilities.InstantiatePrefab("ColourTestSquare");
        lol.GetComponentInChildren<UISprite>().color = Color.magenta;
		widgets.Add(lol);

		lol = Utilities.InstantiatePrefab("ColourTestSquare");
        lol.GetComponentInChildren<UISprite>().color = Color.black;
		widgets.Add(lol);

		var div3 = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		div3.SizePixelSize(150, 2, false, 300, Divider.FivePointPivot.Center);
        widgets.Add(div3.gameObject);

        _troopCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
		_troopCol.AddWidgetsInOrder(widgets);
        _troopCol.name = "troopsCol";
		colWidgets.Add(_troopCol.gameObject);

		widgets.Clear();
		
		var sq3 = Utilities.InstantiatePrefab("ColourTestSquare");
        sq3.GetComponentInChildren<UISprite>().color = Color.black;
		widgets.Add(sq3);
		
		sq3 = Utilities.InstantiatePrefab("ColourTestSquare");
        sq3.GetComponentInChildren<UISprite>().color = Color.gray;
		widgets.Add(sq3);
		
		sq3 = Utilities.InstantiatePrefab("ColourTestSquare");
        sq3.GetComponentInChildren<UISprite>().color = Color.white;
		widgets.Add(sq3);
		
		_statsCol = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
        _statsCol.name = "statsCol";
        _statsCol.AddWidgetsInOrder(widgets);
		colWidgets.Add(_statsCol.gameObject);

		// Adding the columns to the row reparents them and lays them out side by side, or stacked,
		// per the row's Horizontal setting.
		_row.AddWidgetsInOrder(colWidgets);

        // The first call runs at once with the default ShowingCommander mode, so the first visible
        // change is to ShowingTroop.
        InvokeRepeating("ToggleMode", 0, 3);
	}

	/// <summary>
	/// Both modes keep the army and stats columns visible. ShowingCommander hides the troop column,
	/// and ShowingTroop hides the commander column.
	/// </summary>
	public void SetMode(ViewMode mode)
	{
		_mode = mode;

		var widgets = new List<DigitWidgetContainer.GameObjectBoolCombo>();

		switch (_mode)
		{
		case ViewMode.ShowingCommander:
			
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, true));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyCol.gameObject, true));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopCol.gameObject, false));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsCol.gameObject, true));

			break;

		case ViewMode.ShowingTroop:

			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderCol.gameObject, false));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyCol.gameObject, true));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_troopCol.gameObject, true));
			widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_statsCol.gameObject, true));

			break;
		}

		// The row applies hides at once and the layout in its next LateUpdate.
		_row.SetWidgetsActive(widgets, false);
	}

	/// <summary>
	/// Called by InvokeRepeating from Start; it alternates between the two view modes.
	/// </summary>
	void ToggleMode()
	{
		SetMode(_mode == ViewMode.ShowingCommander ? ViewMode.ShowingTroop : ViewMode.ShowingCommander);
	}
}
