/*
 * Keeps map information refreshed through a GameServerEventsMediator. Start creates the mediator,
 * begins a periodic refresh loop and subscribes to region changes. Each region change schedules a
 * delayed extra refresh once the tutorial is complete.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;

public class GameServerEventsManager : MediatedUi 
{
	void Start () 
    {
		_mediator = new GameServerEventsMediator();
        _mediator.RegisterEvents();
        StartCoroutine(RefreshMapInfo());
        WorldMap.OnRegionChanged -= OnRegionChanged;
        WorldMap.OnRegionChanged += OnRegionChanged;
    }

    void OnEnable()
    {
        // _mediator is still null on the first enable, which Unity runs before Start, so only
        // Start sets things up then; later enables restart the loop and the subscription.
        if(_mediator != null)
        {
            StartCoroutine(RefreshMapInfo());
            WorldMap.OnRegionChanged -= OnRegionChanged;
            WorldMap.OnRegionChanged += OnRegionChanged;
        }
    }

    void OnDisable()
    {
        // After a disable the region subscription is restored by OnEnable.
        WorldMap.OnRegionChanged -= OnRegionChanged;
    }

	private IEnumerator RefreshMapInfo()
    {
        while (true)
        {
            Logger.LogUi(LogLevel.INFO, "Periodic RefreshMapInfo NOW");
            (_mediator as GameServerEventsMediator).RefreshMapInfo();
            // Refreshes immediately, then again every 300 to 330 seconds, with the extra delay
            // picked at random on each pass.
            yield return new WaitForSeconds(300f + UnityEngine.Random.Range(0f, 30f));
        }
    }

    void OnRegionChanged()
    {
        // Region changes are ignored until the tutorial is complete; after that, the refresh runs
        // two seconds after the change.
        if (!Belvevik.Kotr.Services.ClientSingleton.Instance.TutorialManager.TutorialComplete)
        {
            return;
        }

        StartCoroutine(DelayedRefreshMapInfo());
    }

    IEnumerator DelayedRefreshMapInfo()
    {
        yield return new WaitForSeconds(2f);
        Logger.LogUi(LogLevel.INFO, "RefreshMapInfo NOW DUE TO Region Changed");
        (_mediator as GameServerEventsMediator).RefreshMapInfo();
    }
}
