/*
 * Shows the create-alliance button only while the settlement can join alliances and has none,
 * re-checking once a second; other code fetches its listener to attach clicks.
 */
using System.Collections;
using Belvevik.Shared.UI;
using UnityEngine;

public class AllAlliancesHeader : MediatedUi
{
    [SerializeField]
    private UIEventListener _createAlliancesButton = null;

    protected override void Awoken()
    {
        base.Awoken();

        StartCoroutine(CheckIfInAlliance());
    }

    private void OnEnable()
    {
        // Unity stops coroutines on disable, so each enable restarts the poll.
        StartCoroutine(CheckIfInAlliance());
    }

    private IEnumerator CheckIfInAlliance()
    {
        while(true)
        {
            _createAlliancesButton.gameObject.SetActive(
                SettlementService.CanJoinAlliances() && !SettlementService.HasAlliance());
            yield return new WaitForSeconds(1);
        }
    }

    public UIEventListener GetAllianceButtonListener()
    {
        return _createAlliancesButton;
    }
}
