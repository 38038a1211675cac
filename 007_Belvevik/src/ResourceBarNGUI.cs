/*
 * Shows each of five resources as a bar filled to its amount divided by its cap. Start polls once
 * a second and animates any bar whose fill has changed, while a scene load snaps every bar to its
 * value without animation.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.UI;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class ResourceBarNGUI : MediatedUi 
{
    [SerializeField] private SimpleProgressBar _silverResource;
    [SerializeField] private SimpleProgressBar _foodResource;
    [SerializeField] private SimpleProgressBar _timberResource;
    [SerializeField] private SimpleProgressBar _oreResource;
    [SerializeField] private SimpleProgressBar _stoneResource;

    private void Start()
    {
        // InvokeRepeating finds UpdateValues by name, so renaming that method stops the polling;
        // the first call runs immediately and then once every second.
        InvokeRepeating("UpdateValues", 0f, 1f);
    }
    
    private void InstantSetValues()
    {
        Resources res = SettlementService.GetCurrentResources();
        // A null resource set leaves the bars as they are.
        if(res != null)
        {
            _silverResource.Progress = res.Silver/(float)res.ResourceCaps.Silver;
            _foodResource.Progress = res.Food/(float)res.ResourceCaps.Food;
            _timberResource.Progress = res.Timber/(float)res.ResourceCaps.Timber;
            _oreResource.Progress = res.Ore/(float)res.ResourceCaps.Ore;
            _stoneResource.Progress = res.Stone/(float)res.ResourceCaps.Stone;
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        InstantSetValues();
    }

    private void UpdateValues () {
        Resources res = SettlementService.GetCurrentResources();
        // Fill ratio as a float: 250 silver against a cap of 1000 gives 0.25.
        float silver = res.Silver/(float)res.ResourceCaps.Silver;
        float food = res.Food/(float)res.ResourceCaps.Food;
        float timber = res.Timber/(float)res.ResourceCaps.Timber;
        float ore = res.Ore/(float)res.ResourceCaps.Ore;
        float stone = res.Stone/(float)res.ResourceCaps.Stone;

        // Mathf.Approximately treats values within float tolerance as equal, so no tween starts
        // when the bar already shows the ratio.
        if(!Mathf.Approximately(_silverResource.Progress, silver))
        {
            CountUp(_silverResource.Progress, silver, _silverResource);
        }
        if(!Mathf.Approximately(_foodResource.Progress, food))
        {
            CountUp(_foodResource.Progress, food, _foodResource);
        }
        if(!Mathf.Approximately(_timberResource.Progress, timber))
        {
            CountUp(_timberResource.Progress, timber, _timberResource);
        }
        if(!Mathf.Approximately(_oreResource.Progress, ore))
        {
            CountUp(_oreResource.Progress, ore, _oreResource);
        }
        if(!Mathf.Approximately(_stoneResource.Progress, stone))
        {
            CountUp(_stoneResource.Progress, stone, _stoneResource);
        }
    }

    private void CountUp(float current, float target, SimpleProgressBar progressbar)
    {
        // Tweens the bar from its shown fill to the new ratio over one second with a BounceIn
        // curve.
        ProgressBarTweener tweener = ProgressBarTweener.Begin(progressbar, 1f, current, target);
        tweener.method = UITweener.Method.BounceIn;
    }
}
