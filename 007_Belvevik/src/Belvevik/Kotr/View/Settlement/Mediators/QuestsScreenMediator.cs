/*
 * Mediator for the quests screen. It connects the collect button to a reward claim and shows the
 * current objective, refreshing it when a reward is confirmed and when objectives are added or
 * completed. Each refresh also reports achievement progress for every objective up to the current
 * one.
 */
using UnityEngine;
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class QuestsScreenMediator : BaseMediator
    {
        private QuestsScreen _ui;
        /// <summary>
        /// Passed as the second argument of every reward claim.
        /// </summary>
        private static readonly string ONLY_REWARD_ID = "only";

        public QuestsScreenMediator(QuestsScreen ui)
        {   
            _ui = ui;
            _ui.RegisterOnCollectPressed(AttemptCollectReward);

            RefreshCurrentQuest();

            RegisterEvents();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            ObjectiveEvents.OnRewardClaimed += QuestCollectConfirm;
			ObjectiveEvents.OnNewObjective += HandleChange;
			ObjectiveEvents.OnObjectiveComplete += HandleChange;

        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            ObjectiveEvents.OnRewardClaimed -= QuestCollectConfirm;
			ObjectiveEvents.OnNewObjective -= HandleChange;
			ObjectiveEvents.OnObjectiveComplete -= HandleChange;

        }

        private void AttemptCollectReward(string rewardId)
        {
            // The screen is updated later, when OnRewardClaimed calls QuestCollectConfirm, not
            // here.
            SettlementService.ClaimReward(rewardId, ONLY_REWARD_ID, null);
        }

        private void QuestCollectConfirm()
        {
            _ui.OnCollectCompleted();
            RefreshCurrentQuest();
        }

		private void HandleChange(Notification note)
		{
			QuestsUpdated();
		}

        private void QuestsUpdated()
        {      
            RefreshCurrentQuest();
        }

        /// <summary>
        /// A null objective reports no achievements but is still passed to the UI.
        /// </summary>
        public void RefreshCurrentQuest()
        {
            Objective currentQuest = SettlementService.GetCurrentObjective();

            // report achievency unlocks base on objective progress
            if (currentQuest != null)
            {
                // Example: objective QID 3 builds the indices p001_o001 and p001_o002, reported at
                // 100, and p001_o003, reported at 0 because it is the current objective.
                for (int i = 1; i <= currentQuest.QID; ++i)
                {
                    string achievementId = null;

                    Service.AchievementEnvironment achievementEnvironment = Service.AchievementEnvironment.Live;
                    string achievementIndex = "p001_o" + i.ToString("000");
                    // Ids are looked up for the Live environment and the iOS platform; an index
                    // with no id is skipped.
                    achievementId = SettlementService.GetAchievementId(achievementEnvironment, Service.AchievementPlatform.Ios, achievementIndex);

                    if (!String.IsNullOrEmpty(achievementId))
                    {
                        float progress = (i == currentQuest.QID) ? 0f : 100f;
                        
                        //report the achievement unlock
                        Social.ReportProgress(achievementId, progress, (bool success) => {
                        });
                    }
                }
            }


            _ui.UpdateCurrentQuest(currentQuest);
        }
    }
}
