/*
 * Fills one grid cell for a unit with its name and thumbnail. For unlocked units it also shows the
 * assigned and reserve counts, plus a disband button that appears only when the reserve count is
 * above zero. Disband clicks are re-raised through onClick with the cell's own GameObject, which
 * lets the grid read UnitId from it.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class TroopInfoGridElement : MonoBehaviour
{
    [SerializeField]
    private UISprite _troopSprite;

    [SerializeField]
    private GameObject _assignmentHolder;

    [SerializeField]
    private UILabel _assignedLabel;

    [SerializeField]
    private UILabel _reserveLabel;

    [SerializeField]
    private UIImageButton _disbandButton;

    [SerializeField]
    private UILabel _nameLabel;

    public int UnitId
    {
        get;
        private set;
    }

    public void SetData(UnitInfo unitInfo, int assigned)
    {
        _nameLabel.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitInfo.Id);

        if(unitInfo.Unlocked)
        {
            _assignmentHolder.SetActive(true);
            _disbandButton.gameObject.SetActive(unitInfo.Count > 0);

            _troopSprite.spriteName = "troop_thumb_110px_" + unitInfo.Id;
            _assignedLabel.text = L10NUtils.LocalizeNumber(assigned);
            _reserveLabel.text = L10NUtils.LocalizeNumber(unitInfo.Count);
            // UnitId changes only for unlocked units, so a reused cell given a locked unit keeps
            // the id it had before.
            UnitId = unitInfo.Id;
        }
        else
        {
            _troopSprite.spriteName = "troop_assign_locked";
            _assignmentHolder.SetActive(false);
            _disbandButton.gameObject.SetActive(false);
        }


    }

    private void Awake()
    {
        UIEventListener.Get(_disbandButton.gameObject).onClick += HandleDisbandClick;
    }

    

    public UIEventListener.VoidDelegate onClick;
	private void HandleDisbandClick (GameObject go)
	{
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
