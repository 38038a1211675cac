/*
 * Premium button paid in silver. A click goes through only when the button is unlocked and a click
 * handler is set. If the settlement's total silver is below PremiumValue, the market trade screen
 * opens instead of the click. Sprites and label colour also show whether the player can afford it.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

public class SilverSpeedupButton : PremiumButton
{
    /// <summary>
    /// Checks to see if player has enough silver for SilverButton
    /// </summary>
    /// <param name="go"></param>
    protected override void OnButtonClick(GameObject go)
    {
        if (OnClick != null && !_isLocked)
        {
            //Check to see if player has enough silver for SilverSpeedUp
            if (settlementService.GetTotalResourceAmount(ResourceTypes.SILVER) < PremiumValue)
            {
                // The trade screen is created and shown through the state manager, and returning
                // here skips DoClick.
                GameObject marketTradeScreen = _stateManager.InstantiateUI("MarketTradeScreen", 0);
                _stateManager.ShowUI(marketTradeScreen);
                return;
            }

            DoClick();
        }
    }

    protected override void UpdateSprite()
    {
        _hideWhenFree = true;

        switch (PremiumButtonType)
        {
            case ButtonType.Speedup:
                // Only the Speedup type gets affordability sprites: navy when silver is short,
                // blue when there is enough. Other types keep their existing sprites.
                if (settlementService.GetTotalResourceAmount(ResourceTypes.SILVER) < PremiumValue)
                {
                    _button.normalSprite = "button_30px_navy_normal";
                    _button.hoverSprite = "button_30px_navy_hover";
                    _button.pressedSprite = "button_30px_navy_pressed";
                }
                else
                {
                    _button.normalSprite = "button_30px_blue_normal";
                    _button.hoverSprite = "button_30px_blue_hover";
                    _button.pressedSprite = "button_30px_blue_pressed";
                }

                break;
        }

        // Runs after the switch, so the locked look overrides affordability: it clears the amount
        // and uses the grey normal sprite for all three states.
        if (IsLocked)
        {
            _ammountLabel.text = string.Empty;
            _button.normalSprite = "button_30px_grey_normal";
            _button.hoverSprite = "button_30px_grey_normal";
            _button.pressedSprite = "button_30px_grey_normal";
        }

        _button.target.spriteName = _button.normalSprite;
    }

    protected override void UpdateLater()
    {
        if (settlementService.GetTotalResourceAmount(ResourceTypes.SILVER) < PremiumValue)
        {
            _ammountLabel.color = Utilities.KOTR_Red_Color_On_Light;
        }
        else
        {
            _ammountLabel.color = Color.white;
        }
    }
}
