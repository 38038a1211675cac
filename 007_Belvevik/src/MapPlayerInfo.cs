/*
 * Shows a player's sigil, kingdom name, alliance name and an optional other-realm marker.
 * ClearData resets them to grey "?" placeholders. Both SetData overloads go through the longer
 * one, whose realm arguments default to "not in another realm".
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using UnityEngine;
using UnityEngine.UI;
using System;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.Info;

public class MapPlayerInfo : MonoBehaviour
{
    [SerializeField]
    private SigilSpriteController _sigil;
    [SerializeField]
    private UILabel _playerName;
    [SerializeField]
    private UILabel _allianceName;
    [SerializeField]
    private UISprite _otherRealmFlag;
    [SerializeField]
    private UILabel _otherRealmLabel;

    private static readonly string REALM_LOC_KEY = "army_marker_realm_id";
    private static readonly string NO_ALL_LOC_KEY = "chatscreen_sub_no_alliance";

    public void SetData(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo, bool otherPlayer = false)
    {
        // A realmId of -1 is never displayed, because inOtherRealm is false.
        SetData(userId, kingdomInfo, allianceInfo, -1, false, otherPlayer);
    }

    public void SetData(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo, int realmId, bool inOtherRealm, bool otherPlayer = false)
    {
        _sigil.SetupSigilOwner(userId, string.Empty, true);
        _playerName.text = kingdomInfo.Name;
        _playerName.color = Color.white;
        _allianceName.text = allianceInfo == null ? L10NUtils.Localize(NO_ALL_LOC_KEY) : allianceInfo.Name;
        // A missing alliance is shown in grey. Otherwise another player's alliance and the
        // viewer's own alliance use different colours.
        _allianceName.color =  allianceInfo == null ? Utilities.KOTR_Grey_Color : otherPlayer ? Utilities.KOTR_Alliance_OnBlack_Other_Color : Utilities.KOTR_Alliance_OnBlack_Own_Color;

        if (_otherRealmFlag != null)
        {
            _otherRealmFlag.gameObject.SetActive(inOtherRealm);
        }

        // The realm label is written only when inOtherRealm is true. Otherwise it keeps its
        // earlier text, and only the flag is hidden.
        if (inOtherRealm)
        {
            _otherRealmLabel.text = String.Format(L10NUtils.Localize(REALM_LOC_KEY), realmId);
        }
    }

    public void ClearData()
    {
        // The sigil sprite is released here, and the realm label is left unchanged.
        _sigil.ReleaseSprite();
        _playerName.text = "?";
        _playerName.color = Utilities.KOTR_Grey_Color;
        _allianceName.text = "?";
        _allianceName.color = Utilities.KOTR_Grey_Color;
        if (_otherRealmFlag != null)
        {
            _otherRealmFlag.gameObject.SetActive(false);
        }
    }
}
