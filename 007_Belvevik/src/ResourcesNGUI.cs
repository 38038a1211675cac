/*
 * Shows premium currency, five resource amounts and the vault percentage, refreshing them once a
 * second. Each poll first checks a flag set when the settlement or world map scene loads; while it
 * is set, the values are written instantly, and otherwise each changed, idle counter is tweened to
 * its new amount. Both paths only log a warning until ServerConfig.StaticModel is available.
 */
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;
using Resources = Belvevik.Kotr.Model.Resources;

public class ResourcesNGUI : MediatedUi 
{
    [SerializeField] private ResourceUI _premiumCurrencyResource;
	[SerializeField] private ResourceUI _silverResource;
    [SerializeField] private ResourceUI _foodResource;
    [SerializeField] private ResourceUI _timberResource;
    [SerializeField] private ResourceUI _oreResource;
    [SerializeField] private ResourceUI _stoneResource;
    [SerializeField] private UILabel _vault;

    [SerializeField] private Vector3 _iconStartScale;
    
    /// <summary>
    /// Starts false, so the first values shown after Start are tweened rather than set instantly
    /// unless a qualifying scene load sets the flag first.
    /// </summary>
    private bool _needsFirstSet;
    
    private void InstantSetValues()
    {
        if(ServerConfig.StaticModel != null)
        {
            Resources res = SettlementService.GetCurrentResources();

            _premiumCurrencyResource.Current = res.PremiumCurrency;
            _silverResource.Current = res.Silver;
            _foodResource.Current = res.Food;
            _timberResource.Current = res.Timber;
            _oreResource.Current = res.Ore;
            _stoneResource.Current = res.Stone;

            // VaultPct is a fraction scaled to a percent for the localized format: 0.25 becomes
            // 25.
            _vault.text = string.Format(L10NUtils.Localize("vault_display"), ServerConfig.StaticModel.Config.VaultPct * 100f);
            // The flag clears only after a successful write, so a missing config leaves it set and
            // the next poll retries the instant write.
            _needsFirstSet = false;
        }      
        else {
            Logger.LogUi(LogLevel.WARN, "InstantSetValues::ServerConfig is null");
        }      
    }

    private void Start()
    {
        try 
        {
            // Any repeating UpdateValues already scheduled is cancelled first, so a second
            // schedule is not stacked on an existing one.
            if (this.IsInvoking ("UpdateValues")) 
            {
                this.CancelInvoke ("UpdateValues");
            }
        } catch (System.Exception ex) 
        {
            Logger.LogUi(LogLevel.WARN, string.Format("Exception occurred from UpdateValues (msg: {0})", ex.Message));
        }

        InvokeRepeating("UpdateValues", 0f, 1f);
    }   

    private void OnLevelWasLoaded(int level)
    {        
        string levelName = Application.loadedLevelName;
        // Only these two scene names request an instant write; any other scene keeps the tweened
        // path.
        if(levelName.Equals("settlement") || levelName.Equals("worldmap"))
        {
            _needsFirstSet = true;
        }
       
    }

    private void UpdateValues () {
        if(_needsFirstSet)
        {
            InstantSetValues();
            // The poll that does the instant write returns before the tween checks, so nothing
            // animates on that tick.
            return;
        }
        if(ServerConfig.StaticModel != null)
        {
            Resources res = SettlementService.GetCurrentResources();
            long premiumCurrency = res.PremiumCurrency;
            long silver = res.Silver;
            long food = res.Food;
            long timber = res.Timber;
            long ore = res.Ore;
            long stone = res.Stone;

            // A counter mid-tween is skipped, and its new amount is caught by the first poll after
            // the tween ends.
            if(!_premiumCurrencyResource.Updating && _premiumCurrencyResource.Current != premiumCurrency)
            {
                CountUp(_premiumCurrencyResource.Current, premiumCurrency, _premiumCurrencyResource);
            }
            if(!_silverResource.Updating && _silverResource.Current != silver)
            {
                CountUp(_silverResource.Current, silver, _silverResource);
            }
            if(!_foodResource.Updating && _foodResource.Current != food)
            {
                CountUp(_foodResource.Current, food, _foodResource);
            }
            if(!_timberResource.Updating && _timberResource.Current != timber)
            {
                CountUp(_timberResource.Current, timber, _timberResource);
            }
            if(!_oreResource.Updating && _oreResource.Current != ore)
            {
                CountUp(_oreResource.Current, ore, _oreResource);
            }
            if(!_stoneResource.Updating && _stoneResource.Current != stone)
            {
                CountUp(_stoneResource.Current, stone, _stoneResource);
            }

            _vault.text = string.Format(L10NUtils.Localize("vault_display"), ServerConfig.StaticModel.Config.VaultPct * 100f);
        }     
        else {
            Logger.LogUi(LogLevel.WARN, "UpdateValues::ServerConfig is null");
        }       
    }

    private void CountUp(long current, long target, ResourceUI resource)
    {
        // Counts from the shown amount to the new one over two seconds with EaseOut, starting from
        // the icon scale and text colour the ResourceUI reports.
        TweenResourceValue tweener = TweenResourceValue.Begin(resource, 2f, current, target, 1f, 1.25f, 1.25f, 
            resource.GetIconStartScale(), resource.GetTextStartColor());
        tweener.method = UITweener.Method.EaseOut;
    }
}
