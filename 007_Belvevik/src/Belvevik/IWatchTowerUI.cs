/*
 * Watch tower upgrade screen contract. It receives current and next level data with costs and
 * resources, the kingdom's map position and a radius, registers start and speedup handlers, and is
 * told when an upgrade starts, completes or resets.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;

namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace WorldMap
            {
                namespace UI
                {
                    namespace API
                    {
                        public delegate void StartUpgrade();

                        public interface IWatchTowerUI
                        {
                            void UpdateUpgradeInfo(int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long inprogressTime,
                                float progress, IUpgradeQuery cost, Belvevik.Kotr.Model.Resources current, int goldCost);

                            void UpdatePositionRadius(MapPoint kingdomLocation, float r1);

                            void AddCallbackForStartUpgrade(StartUpgrade callback);

                            /// <summary>
                            /// Both registrations use StartUpgrade, so start and speedup handlers
                            /// share one parameterless signature.
                            /// </summary>
                            void AddCallbackForSpeedupUpgrade(StartUpgrade callback);

                            void UpgradeStarted();

                            void UpgradeCompleted();

                            void ResetUI();
                        }
                    }
                }
            }
        }
    }
}
