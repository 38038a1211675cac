/*
 * Popup body that shows a research countdown. SetData creates a mediator with the int from args[1]
 * and sets a one-second UpdateInterval. SetTimeRemaining takes seconds and writes the label. The
 * flags ask only for a close button.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;

public class ResearchingEquipmentPopup : MediatedUi, IPopupWidget
{
    [SerializeField] private UILabel _timeRemainingLabel;

    public void SetData(params object[] args){
        _mediator = new ResearchingEquipmentPopupMediator(this, (int)args[1]);
        UpdateInterval = 1f;
    }

    public bool IsImageGrayScale(){
        return false; 
    }

    public bool ShowCloseButton(){
        return true;
    }
    
    public string GetTexturePath(){
        return string.Empty;
    }

    public bool ShowImage(){
        return false; 
    }

    public bool ShowGlow(){
        return false;
    }

    public float GetBgHeight(){
        return 0;   
    }

    public void SetTimeRemaining(int timeRemaining){
        // Seconds become milliseconds before formatting, so 90 becomes 90000L. The long literal
        // keeps large values from overflowing an int.
        _timeRemainingLabel.text = L10NUtils.LocalizeTime(timeRemaining * 1000L);
    }
}
