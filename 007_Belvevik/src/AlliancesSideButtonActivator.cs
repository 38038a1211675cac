/*
 * Each frame, shows the alliances object once SettlementService reports that alliances can be
 * joined; it never hides it again.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using UnityEngine;

public class AlliancesSideButtonActivator : MediatedUi
{
    [SerializeField]
    private GameObject _alliancesGO;
    
    void Update()
    {
        if (!_alliancesGO.activeSelf && SettlementService.CanJoinAlliances())
        {
            _alliancesGO.SetActive(true);
        }
    }
}
