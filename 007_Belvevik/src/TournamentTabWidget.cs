/*
 * Styles a tab according to a tournament's running mode. On Awake it hooks the sibling tab
 * widget's data and size events and starts in the off state. Each data update reads a
 * TournamentTabData from the first tab argument. That mode decides which background sprite is
 * visible, which sprite becomes the radio button's off sprite, and the label colour.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;

[RequireComponent(typeof(BelvevikTabWidget))]
public class TournamentTabWidget : MonoBehaviour
{
	public static readonly string RES_ID = "TournamentTabWidget";
    [SerializeField] private UISprite _darkSprite;
    [SerializeField] private UISprite _greySprite;
    [SerializeField] private UISprite _offSprite;

	private BelvevikTabWidget _tabWidget;

	private void Awake()
	{
		_tabWidget = GetComponent<BelvevikTabWidget>();

        // Removing each handler before adding it keeps it from being attached twice.
        _tabWidget.onUpdateData -= OnTabDataChange;
        _tabWidget.onUpdateData += OnTabDataChange;
		_tabWidget.onChangeSize -= OnTabSizeChange;
		_tabWidget.onChangeSize += OnTabSizeChange;

		InitState();
	}

	private void OnTabDataChange(GameObject go)
	{
		// With no arguments, or an empty argument array, the tab keeps its current look.
		if (_tabWidget.Data.args != null)
		{
			if (_tabWidget.Data.args.Length > 0)
			{
				// The first argument must be a TournamentTabData, or the cast fails.
				var data = (TournamentTabData)_tabWidget.Data.args[0];
				UpdateState(data);
			}
		}
	}

	private void OnTabSizeChange(GameObject go)
	{
		// Only the grey and dark sprites follow the tab's size; the off sprite keeps its own.
		var sizeData = _tabWidget.Dimensions;
		_greySprite.width = (int)Utilities.Round(sizeData.x);
		_greySprite.height = (int)Utilities.Round(sizeData.y);
		_darkSprite.width = (int)Utilities.Round(sizeData.x);
		_darkSprite.height = (int)Utilities.Round(sizeData.y);
	}

	public void UpdateState(TournamentTabData data)
	{
		switch (data.runningMode)
		{
			case TournamentRunningMode.RUNNING:
				_greySprite.gameObject.SetActive(true);
				_darkSprite.gameObject.SetActive(false);
				_offSprite.gameObject.SetActive(false);
				_tabWidget.RadioButton.offSprite = _greySprite;
				_tabWidget.RadioButton.label.color = Utilities.KOTR_Yellow_Color;
				break;
			// Announcing uses the same grey look as running, but with a half-opacity label.
			case TournamentRunningMode.ANNOUNCING:
				_greySprite.gameObject.SetActive(true);
				_darkSprite.gameObject.SetActive(false);
				_offSprite.gameObject.SetActive(false);
				_tabWidget.RadioButton.offSprite = _greySprite;
				_tabWidget.RadioButton.label.color = Utilities.KOTR_WhiteHalfOpacity_Color;
				break;
			case TournamentRunningMode.FINISHED:
				_greySprite.gameObject.SetActive(false);
				_darkSprite.gameObject.SetActive(true);
				_offSprite.gameObject.SetActive(false);
				_tabWidget.RadioButton.offSprite = _darkSprite;
				_tabWidget.RadioButton.label.color = Color.white;
				break;
			// Any other mode falls back to the initial off state.
			default:
				InitState();
				break;
		}
	}

	private void InitState()
	{
		_greySprite.gameObject.SetActive(false);
		_darkSprite.gameObject.SetActive(false);
		_offSprite.gameObject.SetActive(true);
		_tabWidget.RadioButton.offSprite = _offSprite;
		_tabWidget.RadioButton.label.color = Color.white;
	}

}
