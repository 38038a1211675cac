/*
 * Drives a crafting-material slot that shows an item icon, its level and an owned count, and
 * toggles frames to match a display state. SetData chooses a base state from the item, the owned
 * count, the researched flag and IsCraftingStone. UpdateSelected turns that base state into its
 * selected variant while the slot is hovered, pressed or IsSelected, and restores the base state
 * otherwise. SetDisplayState applies the chosen state by switching child objects on and off.
 * Because the hover flag is remembered, calling SetData again while the pointer is over the slot
 * keeps the highlighted look.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility.Locale;

public class BookMaterialWidget : MonoBehaviour
{
    /// <summary>
    /// States come in base/selected pairs: Normal→NormalSelected, HaveNone→InfoSelected,
    /// HaveNoneStone→StoneNoneSelected, ChooseNone→ChooseNoneSelected. GreyedOut has no selected
    /// partner.
    /// </summary>
    public enum BookMaterialDisplayState
    {
        Normal,
        HaveNone,
        HaveNoneStone,
        StoneNoneSelected,
        InfoSelected,
        NormalSelected,
        GreyedOut,
        ChooseNone,
        ChooseNoneSelected
    }

    [SerializeField] private GameObject _infoFrame;
    [SerializeField] private GameObject _occupiedGroup;
    [SerializeField] private GameObject _selectedFrame;
    [SerializeField] private GameObject _chooseNoneGroup;
    [SerializeField] private UISprite _itemSprite;
    [SerializeField] private UILabel _itemLevel;
    [SerializeField] private UILabel _countLabel;
    [SerializeField] private UIEventListener _listener;
    [SerializeField] private GameObject _levelGroup;


    /// <summary>
    /// Last state passed to SetDisplayState; starts as HaveNone before any data is set.
    /// </summary>
    private BookMaterialDisplayState _state = BookMaterialDisplayState.HaveNone;
    /// <summary>
    /// State chosen by SetData; UpdateSelected maps it to a selected variant or returns to it when
    /// nothing selects the slot.
    /// </summary>
    private BookMaterialDisplayState _baseState;

    /// <summary>
    /// Stays -1 until SetId is called.
    /// </summary>
    private int _id = -1;
    /// <summary>
    /// Written by OnHover and read by SetData, so refreshing data under the pointer still shows the
    /// selected variant.
    /// </summary>
    private bool _isOver;
    private bool _isSelected;

    public bool IsCraftingStone { get; set; }
    public bool NonSelectable { get; set; }
    public ItemInfo MaterialData { get; protected set; }
    public int TotalHave { get; private set; }

    #region Public Functions

    public UIEventListener GetUIEventListener()
    {
        return _listener;
    }

    public bool IsSelected
    {
        get { return _isSelected; }
        // The setter uses only the new value, not the hover flag, so setting false while hovered
        // shows the base state until the next hover or press event.
        set
        {
            _isSelected = value;
            UpdateSelected(_isSelected);
        }
    }

    /// <summary>
    /// Every state activates _occupiedGroup. The info frame shows only for HaveNone, and the
    /// selected frame for the four selected variants. The ChooseNone pair hides the item sprite and
    /// shows the choose-none group. Normal and GreyedOut set the same objects; the grey look comes
    /// from the icon's GrayScale flag set in SetData.
    /// </summary>
    public void SetDisplayState(BookMaterialDisplayState state)
    {
        switch (state)
        {
            case BookMaterialDisplayState.HaveNone:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(true);
                _selectedFrame.SetActive(false);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.HaveNoneStone:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(false);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.InfoSelected:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(true);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.Normal:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(false);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.NormalSelected:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(true);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.ChooseNone:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(false);
                _itemSprite.gameObject.SetActive(false);
                _chooseNoneGroup.SetActive(true);
                break;
            case BookMaterialDisplayState.ChooseNoneSelected:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(true);
                _itemSprite.gameObject.SetActive(false);
                _chooseNoneGroup.SetActive(true);
                break;
            case BookMaterialDisplayState.StoneNoneSelected:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(true);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
            case BookMaterialDisplayState.GreyedOut:
                _occupiedGroup.SetActive(true);
                _infoFrame.SetActive(false);
                _selectedFrame.SetActive(false);
                _itemSprite.gameObject.SetActive(true);
                _chooseNoneGroup.SetActive(false);
                break;
        }
        _state = state;
    }

    public int GetId()
    {
        return _id;
    }

    public void SetId(int id)
    {
        _id = id;
    }

    //	only used for crafting stones
    public void SetData(RecipeItem stone)
    {
        // Forwards with researched left at its default of true.
        SetData(stone.Item, stone.NumAvailable);
    }

    /// <summary>
    /// Example: totalHave 0, IsCraftingStone true, researched true gives a red "(0)" label, base
    /// HaveNoneStone and a greyscale icon. With researched false, GreyedOut overrides either
    /// branch, the count text is empty, the level group and pip are hidden, and the icon is
    /// greyscale. IsCraftingStone must be set before this call because it is read here.
    /// </summary>
    public void SetData(ItemInfo materialData, int totalHave, bool researched = true)
    {
        if (materialData != null)
        {
            MaterialData = materialData;
            CraftSpriteController iconSprite = _itemSprite.GetComponent<CraftSpriteController>();

            _itemLevel.text = materialData.Level.ToString();
            if (totalHave == 0)
            {
                _countLabel.color = Utilities.KOTR_Red_Color;
                _baseState = IsCraftingStone ? BookMaterialDisplayState.HaveNoneStone : BookMaterialDisplayState.HaveNone;
            }
            else
            {
                _countLabel.color = Utilities.KOTR_Parchement_Light_Brown;
                _baseState = BookMaterialDisplayState.Normal;
            }

			if ( !researched ) 
			{
				_baseState = BookMaterialDisplayState.GreyedOut;
			}

            // Re-applies the look from the new base state, keeping the selected variant if the
            // slot is hovered or marked selected.
            UpdateSelected(_isOver || IsSelected);

            _countLabel.text = researched ? String.Format("({0})", totalHave) : String.Empty;

            iconSprite.HasPip = researched;
            iconSprite.GrayScale = (totalHave == 0) || !researched;
            iconSprite.SetupItem(materialData);
            _levelGroup.SetActive(researched);
        }
        else
        {
            _countLabel.text = String.Empty;
            _baseState = BookMaterialDisplayState.ChooseNone;
            UpdateSelected(_isOver || IsSelected);

            _levelGroup.SetActive(false);
        }

        // Stored on both paths, including when materialData is null.
        TotalHave = totalHave;
    }

    #endregion

    #region Private Functions

    private void OnPress(bool isPressed)
    {
        // Pressing shows the selected variant; releasing goes back to base unless IsSelected is
        // set, even if the pointer is still over the slot.
        UpdateSelected(isPressed || IsSelected);
    }

    private void OnHover(bool isOver)
    {
        _isOver = isOver;
        UpdateSelected(isOver || IsSelected);
    }

    /// <summary>
    /// For a GreyedOut base the selected branch hits default and changes nothing, so a greyed slot
    /// never shows a selection frame.
    /// </summary>
    private void UpdateSelected(bool isSelected)
    {
        if (isSelected)
        {
            switch (_baseState)
            {
                case BookMaterialDisplayState.Normal:
                    SetDisplayState(BookMaterialDisplayState.NormalSelected);
                    break;
                case BookMaterialDisplayState.HaveNone:
                    SetDisplayState(BookMaterialDisplayState.InfoSelected);
                    break;
                case BookMaterialDisplayState.HaveNoneStone:
                    SetDisplayState(BookMaterialDisplayState.StoneNoneSelected);
                    break;
                case BookMaterialDisplayState.ChooseNone:
                    SetDisplayState(BookMaterialDisplayState.ChooseNoneSelected);
                    break;
                default:
                    break;
            }
        }
        else
        {
            SetDisplayState(_baseState);
        }
    }

    #endregion
}
