/*
 * Shows one row of four equipment buttons for weapon, armour, shield and bag, built in Awake from
 * their PrefabInstantiator holders. As an IDigitScrollWidget the row is fed through SetData and
 * UpdateData, which cast the object to EquipmentButtonRowData and pass it to Setup; Init feeds it
 * a freshly constructed one. Setup applies each slot's EquipmentButtonData to its button through
 * SetupButton. All methods touching the buttons rely on Awake having run first.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class EquipmentButtonRow : MonoBehaviour, IDigitScrollWidget 
{
    [SerializeField]
    private DigitWidgetContainerBounds _dwBounds;
    [SerializeField] 
    private PrefabInstantiator _weaponButtonHolder;
    [SerializeField] 
    private PrefabInstantiator _armourButtonHolder;
    [SerializeField] 
    private PrefabInstantiator _shieldButtonHolder;
    [SerializeField] 
    private PrefabInstantiator _bagButtonHolder;
    
    private int _index;

    private EquipmentStatusButton _weaponButton;
    private EquipmentStatusButton _armourButton;
    private EquipmentStatusButton _shieldButton;
    private EquipmentStatusButton _bagButton;

    public EquipmentStatusButton WeaponButton { get { return _weaponButton; } }
    public EquipmentStatusButton ArmourButton { get { return _armourButton; } }
    public EquipmentStatusButton ShieldButton { get { return _shieldButton; } }
    public EquipmentStatusButton BagButton { get { return _bagButton; } }

    /// <summary>
    /// Array order is fixed: weapon, armour, shield, bag.
    /// </summary>
    public UIPanel[] GetButtonPanels()
    {
        UIPanel[] panels = new UIPanel[4];
        panels[0] = _weaponButton.GetComponent<UIPanel>();
        panels[1] = _armourButton.GetComponent<UIPanel>();
        panels[2] = _shieldButton.GetComponent<UIPanel>();
        panels[3] = _bagButton.GetComponent<UIPanel>();
        return panels;
    }

    private void Awake()
    {
        _weaponButton = _weaponButtonHolder.InstantiatePrefab<EquipmentStatusButton>();
        _armourButton = _armourButtonHolder.InstantiatePrefab<EquipmentStatusButton>();
        _shieldButton = _shieldButtonHolder.InstantiatePrefab<EquipmentStatusButton>();
        _bagButton = _bagButtonHolder.InstantiatePrefab<EquipmentStatusButton>();
    }

    public virtual void Init()
    {
        Setup(new EquipmentButtonRowData());
    }

    /// <summary>
    /// Passing anything other than an EquipmentButtonRowData makes the cast in UpdateData throw.
    /// </summary>
    public virtual void SetData(object data) 
    {
        UpdateData(data);
    }

    public virtual void UpdateData(object data)
    {
        Setup((EquipmentButtonRowData)data);
    }

    public int Index
    {
        get { return _index;  }
        set { _index = value; }
    }

    public GameObject GameObject 
    { 
        get { return gameObject; }  
    }

    /// <summary>
    /// Cancels tinting on all four buttons.
    /// </summary>
    public void StopRunningTintTweens()
    {
        _weaponButton.CancelTint();
        _armourButton.CancelTint();
        _shieldButton.CancelTint();
        _bagButton.CancelTint();
    }

	public void Setup(EquipmentButtonRowData data)
	{
        SetupButton(_weaponButton, data.weaponData);
        SetupButton(_armourButton, data.armourData);
        SetupButton(_shieldButton, data.shieldData);
        SetupButton(_bagButton, data.bagData);
	}

    public void SetAtlas(UIAtlas atlas)
    {
        _weaponButton.EquipmentAtlas = atlas;
        _armourButton.EquipmentAtlas = atlas;
        _shieldButton.EquipmentAtlas = atlas;
        _bagButton.EquipmentAtlas = atlas;
    }

    /// <summary>
    /// An invisible slot is only deactivated. A visible slot with a null atlas is shown but not
    /// filled in. Otherwise data, optional tint, progress, selection and click handler are applied
    /// in that order.
    /// </summary>
    private void SetupButton(EquipmentStatusButton button, EquipmentButtonData data)
    {
        button.gameObject.SetActive(data.visible);
        if (data.visible)
        {
            button.EquipmentAtlas = data.equipmentAtlas;

            if(button.EquipmentAtlas != null)
            {
                button.SetData(data.equipment, data.level, data.unlocked, data.researching, data.upgradeable, data.isEquippable, data.equipped);
                if (data.doTint)
                {
                    button.Tint(data.tintDelay);
                }
                button.SetProgress(data.researchProgress);
                button.CachedStatusButton.Selected = data.selected;
                // Plain assignment replaces any handler from an earlier Setup, so reusing the row
                // does not stack click handlers.
                button.CachedStatusButton.onClick = data.onClick;

                // The locked sprite is switched only on a selected slot with highlightLocked set,
                // and shows when the slot is not unlocked.
                if (data.selected && data.highlightLocked)
                {
                    button.UseLockedSprite(!data.unlocked);
                }
            }
        }
    }
}
