/*
 * Fills a commander summary: thumbnail, name, level, army size, kill-streak icon, recall button
 * and four unit-type breakdown widgets. Awake loads the commander atlas once and creates the
 * breakdown widgets, so SetData must be called after Awake. Each SetData call overwrites every
 * field from the given model.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class MapCommanderInfo : MonoBehaviour
{
    [SerializeField]
    private UITexture _commanderImage;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _level;
    [SerializeField]
    private UILabel _armySize;
    [SerializeField]
    private UIEventListener _recallButton;
    [SerializeField]
    private PrefabInstantiator _infantryHolder;
    [SerializeField]
    private PrefabInstantiator _rangedHolder;
    [SerializeField]
    private PrefabInstantiator _calvaryHolder;
    [SerializeField]
    private PrefabInstantiator _monsterHolder;
    [SerializeField]
    private GameObject _onStreakIcon;

    private UIAtlas _commanderAtlas;
    private ArmyBreakdownWidget _infantry;
    private ArmyBreakdownWidget _ranged;
    private ArmyBreakdownWidget _calvary;
    private ArmyBreakdownWidget _monster;

    void Awake()
    {
        // The atlas loaded here is reused by every SetData call to cut the commander thumbnail.
        _commanderAtlas = ClientSingleton.Instance.TextureManager.LoadOrGetAtlas("ngui_atlases/commander_hud_atlas");
        _infantry = _infantryHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _infantry.Init(UnitSpec.UnitType.INFANTRY);
        _ranged = _rangedHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _ranged.Init(UnitSpec.UnitType.RANGED);
        _calvary = _calvaryHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _calvary.Init(UnitSpec.UnitType.CAVALRY);
        _monster = _monsterHolder.InstantiatePrefab<ArmyBreakdownWidget>();
        _monster.Init(UnitSpec.UnitType.MONSTER);
    }

    public UIEventListener GetRecallClickListener()
    {
        return _recallButton;
    }

    public void SetData(CommanderInfoModel commanderInfo)
    {
        // The streak icon shows only for a positive kill streak.
        _onStreakIcon.SetActive(commanderInfo.CurrentKillStreak > 0);

        // The UITexture draws the whole atlas texture, and uvRect then crops it to the commander's
        // sprite.
        _commanderImage.mainTexture = _commanderAtlas.spriteMaterial.mainTexture;
        _commanderImage.alphaTexture = _commanderAtlas.spriteMaterial.GetTexture("_AlphaTex");
        string spriteName = string.Format("hud_commander_thumb_{0}", commanderInfo.CommanderId);
        UIAtlas.Sprite sprite = _commanderAtlas.GetSprite(spriteName);
        if (sprite != null)
        {
            _commanderImage.uvRect = sprite.outer;
            // Pixel size is the sprite's UV fraction times the atlas size times its HD modifier,
            // rounded up. Example: a width fraction of 0.125 on a 1024-pixel atlas with modifier 1
            // gives 128. If the sprite is missing, the previous crop and size remain.
            _commanderImage.width = Mathf.CeilToInt(sprite.outer.width * _commanderAtlas.texture.width * sprite.HDmodifer);
            _commanderImage.height = Mathf.CeilToInt(sprite.outer.height * _commanderAtlas.texture.height * sprite.HDmodifer);
        }

        if (_recallButton != null)
        {
            // The recall button is hidden once the commander is returning or has been recalled.
            _recallButton.gameObject.SetActive(!commanderInfo.IsReturning && !commanderInfo.WasRecalled);
        }

        _name.text = L10NUtils.Localize(string.Format("commander_name_CMD_{0}", commanderInfo.CommanderId));
        _armySize.text = string.Format(L10NUtils.Localize("army_marker_size"), L10NUtils.LocalizeNumber(commanderInfo.Breakdown.ArmySize));

        if (_level != null)
        {
            _level.text = L10NUtils.LocalizeNumber(commanderInfo.Level);
        }

        //Add Monster Hunter units to the Infantry Group
        _infantry.SetData(commanderInfo.Breakdown.Infantry + commanderInfo.Breakdown.MonsterHunter);
        _ranged.SetData(commanderInfo.Breakdown.Ranged);
        _calvary.SetData(commanderInfo.Breakdown.Cavalry);
        _monster.SetData(commanderInfo.Breakdown.Monster);
    }
}
