/*
 * Fills the incoming-battle panel from a BattleImpl: the attacker commander's localized name with
 * its level, current over total action points, and the bar's progress taken from the attacker's
 * action-point percentage.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Service;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class IncomingCommanderInfoWidget : MonoBehaviour
    {
        [SerializeField]
        private UILabel _commanderTitle;

        [SerializeField]
        private UILabel _commanderPointsLabel;

        [SerializeField]
        private SimpleProgressBar _pointsBar;

        public void SetData(BattleImpl battle)
        {
            string atkCommanderName = L10NUtils.Localize("commander_name_CMD_" + battle.GetAttackerCommanderId());

            // The level goes in brackets after the name, so a level-12 attacker reads "Name (12)".
            _commanderTitle.text = String.Format("{0} ({1})", atkCommanderName, L10NUtils.LocalizeNumber(battle.GetAttackerCommanderLevel()));
            _commanderPointsLabel.text = String.Format("{0} / {1}", L10NUtils.LocalizeNumber(battle.GetCurrentAp()), L10NUtils.LocalizeNumber(battle.GetTotalAp()));
            _pointsBar.Progress = battle.GetAttackerApPercentage();
        }
    }
}
