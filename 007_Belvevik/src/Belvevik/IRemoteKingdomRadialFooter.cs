/*
 * Radial footer contract for a remote kingdom. It extends IRadialFooter with setters for alliance,
 * name, kill streak title, power, distance and the two range flags, plus SetAll to apply values in
 * one call.
 */
using Belvevik;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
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
                        public interface IRemoteKingdomRadialFooter : IRadialFooter
                        {
                            void SetAlliance(string userID, AllianceInfo info);

                            void SetName(string kingdomName);

                            void SetKillStreakTitle(string killStreakTitle);

                            void SetPower(int power);

                            void SetDistance(float distance);

                            void SetInDistanceRange(bool inDistanceRange);

                            void SetInLevelRange(bool inLevelRange);

                            /// <summary>
                            /// SetAll takes a kingdomId rather than a userID and AllianceInfo, so
                            /// alliance is left out of it. It also adds r, rx and ry, which no
                            /// single setter covers.
                            /// </summary>
                            void SetAll(string kingdomId, string kingdomName, string killStreakTitle,
                                int power, float distance, bool inDistanceRange, bool inLevelRange,
                                int r, int rx, int ry);
                        }
                    }
                }
            }
        }
    }
}
