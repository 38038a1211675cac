/*
 * Shows the storage cap of each of five resources and animates a counter whenever a cap changes. A
 * once-a-second poll started in Start compares each displayed cap with the current one, and a
 * scene load sets them all at once without animation.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class ResourceCapsNGUI : MediatedUi {
    public ResourceUI _silverResourceCap;
    public ResourceUI _foodResourceCap;
    public ResourceUI _timberResourceCap;
    public ResourceUI _oreResourceCap;
    public ResourceUI _stoneResourceCap;

    public Vector3 _iconStartScale;

    void Start()
    {
        // The poll is looked up by the name UpdateValues and first runs immediately.
        InvokeRepeating("UpdateValues", 0f, 1f);
    }
    
    private void InstantSetValues()
    {
        Resources res = SettlementService.GetCurrentResources();
        if(res != null)
        {
            // Only caps are read here; the amounts in the same Resources object are ignored.
            _silverResourceCap.Current = res.ResourceCaps.Silver;
            _foodResourceCap.Current = res.ResourceCaps.Food;
            _timberResourceCap.Current = res.ResourceCaps.Timber;
            _oreResourceCap.Current = res.ResourceCaps.Ore;
            _stoneResourceCap.Current = res.ResourceCaps.Stone;
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        InstantSetValues();
    }

    private void UpdateValues () 
    {
        Resources res = SettlementService.GetCurrentResources();
        long resourceCapSilver = res.ResourceCaps.Silver;
        long resourceCapFood = res.ResourceCaps.Food;
        long resourceCapTimber = res.ResourceCaps.Timber;
        long resourceCapOre = res.ResourceCaps.Ore;
        long resourceCapStone = res.ResourceCaps.Stone;

        // A cap already being tweened is left alone, so a change that arrives mid-animation is
        // picked up on the first poll after it ends; for example, a cap going from 5000 to 6000
        // starts one tween, and a later 7000 waits for it.
        if (!_silverResourceCap.Updating && _silverResourceCap.Current != resourceCapSilver)
        {
            CountUp(_silverResourceCap.Current, resourceCapSilver, _silverResourceCap);
        }
        if (!_foodResourceCap.Updating && _foodResourceCap.Current != resourceCapFood)
        {
            CountUp(_foodResourceCap.Current, resourceCapFood, _foodResourceCap);
        }
        if (!_timberResourceCap.Updating && _timberResourceCap.Current != resourceCapTimber)
        {
            CountUp(_timberResourceCap.Current, resourceCapTimber, _timberResourceCap);
        }
        if (!_oreResourceCap.Updating && _oreResourceCap.Current != resourceCapOre)
        {
            CountUp(_oreResourceCap.Current, resourceCapOre, _oreResourceCap);
        }
        if (!_stoneResourceCap.Updating && _stoneResourceCap.Current != resourceCapStone)
        {
            CountUp(_stoneResourceCap.Current, resourceCapStone, _stoneResourceCap);
        }
    }

    private void CountUp(long current, long target, ResourceUI resource)
    {
        // Counts from the shown cap to the new one over two seconds with EaseOut, starting from
        // the icon scale and text colour the ResourceUI reports.
        TweenResourceValue tweener = TweenResourceValue.Begin(resource, 2f, current, target, 1f, 1.25f, 1.25f, 
            resource.GetIconStartScale(), resource.GetTextStartColor());
        tweener.method = UITweener.Method.EaseOut;
    }
}
