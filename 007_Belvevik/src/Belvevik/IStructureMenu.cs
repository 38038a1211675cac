/*
 * Declares the settlement view contracts for district menus and panels: radial menus built on
 * IDistrictMenu, info panels for keep, civic and producer districts, pending, recruitment and unit
 * panels, the TroopStats record, and slot interfaces. Handlers are plain delegates handed over
 * through Set or Add methods. The interfaces stack: three district menus extend IDistrictMenu,
 * IRecruitmentPanel extends IPendingPanel (which extends INetworkRequestPanel), and IUnitPanel
 * joins the pending, recruitment and troop stats panels.
 */
using Belvevik.Shared.UI.Widget.API;
using UnityEngine;

namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace Settlement
            {
                namespace UI
                {
                    namespace API
                    {
                        /// <summary>
                        /// These notification delegates take no arguments, so a handler learns
                        /// nothing from the call itself and must read any state it needs elsewhere.
                        /// </summary>
                        public delegate void FullScreenMenuOpen();
                        public delegate void FullScreenMenuClose();
                        public delegate void OnDistrictMenuPressed();
                        public delegate void OnDistrictMenuDismissed();
                        public delegate void OnPressCollectButton();
                        /// <summary>
                        /// Inside this namespace this long-valued OnSliderChange hides the int one
                        /// from the imported Shared.UI.Widget.API, so
                        /// IRecruitmentPanel.SetSliderChangeCallback takes the long form.
                        /// </summary>
                        public delegate void OnSliderChange(long sliderValue);
                        public delegate void RecruitPopupDismissed();

                        public delegate void OnDisplayUpgradeBuilding();

                        /// <summary>
                        /// Ok is value 0, so a default or uninitialised UnitRecruitmentState field
                        /// reads as Ok.
                        /// </summary>
                        public enum UnitRecruitmentState
                        {
                            Ok,
                            NotEnoughResources,
                            PrerequisiteNotFufilled,
                            NoWorkersAssigned,
                            QueueFull
                        }

                        public delegate void OnCreatePending(int index);

                        /// <summary>
                        /// Empty is value 0 and therefore the default TroopSlotState.
                        /// </summary>
                        public enum TroopSlotState
                        {
                            Empty,
                            Locked,
                            Filled
                        }

                        public interface IDistrictMenu
                        {
                            void ShowDefended(bool defended);

                            /// <summary>
                            /// Takes a menu id, a world position and two cameras, cam then camUI.
                            /// Both are Camera, so swapping them still compiles and the order has
                            /// to be kept by hand.
                            /// </summary>
                            void SetupMenu(string menuId, Vector3 worldPosition, Camera cam, Camera camUI);

                            void SetUpgradesHandler(OnDisplayUpgradeBuilding handler);

                            void SetFullScreenMenuOpenHandler(FullScreenMenuOpen handler);

                            void SetFullScreenMenuCloseHandler(FullScreenMenuClose handler);

                            void SetMenuPressedHandler(OnDistrictMenuPressed handler);

                            void SetMenuDismissedHandler(OnDistrictMenuDismissed handler);

                            void SetShown(bool status);
                        }

                        /// <summary>
                        /// SetAll covers idleTroopCount and recruitProgress, which have no single
                        /// setter, but it leaves out the district name, so SetDistrictName is still
                        /// called on its own.
                        /// </summary>
                        public interface IKeepPanel
                        {
                            void SetDistrictName(string districtName);

                            void SetTroopsRecruiting(long troopsRecruiting);

                            void SetRecruitingTime(long recruitingTime);

                            void SetAll(int idleTroopCount, float recruitProgress, long troopsRecruiting,
                                long recruitingTime);
                        }

                        public interface ICivicPanel
                        {
                            void SetDistrictName(string districtName);

                            void SetWorkerCount(int workerCount, int districtWorkerCap);

                            void SetRecruitingTime(long recruitingTime);

                            /// <summary>
                            /// Unlike SetWorkerCount's two ints, SetAll takes totalWorkers and
                            /// populationCap as long, and it omits the district name just as
                            /// IKeepPanel.SetAll does.
                            /// </summary>
                            void SetAll(float recruitProgress, long recruitingTime, long totalWorkers,
                                long populationCap);
                        }

                        /// <summary>
                        /// Passes an IPopoutSlider to the handler, which can then call its SetState
                        /// and callback registration methods.
                        /// </summary>
                        public delegate void OnDisplaySetSilverConversion(IPopoutSlider slider);

                        public interface IKeepRadialMenu : IDistrictMenu
                        {
                            /// <summary>
                            /// ShowExtraDetails is declared separately on each of the three
                            /// district menus rather than on IDistrictMenu, so code holding only an
                            /// IDistrictMenu cannot call it.
                            /// </summary>
                            void ShowExtraDetails(bool show);

                            void SetTotalNumberToops(int total);
                        }

                        public interface ICivicDistrictMenu : IDistrictMenu
                        {
                            void ShowExtraDetails(bool show);

                            void SetProductionEfficiency(int efficiency);
                        }

                        public interface IProducerDistrictMenu : IDistrictMenu
                        {
                            /// <summary>
                            /// Uses the same handler type as
                            /// IProducerPanel.SetCollectButtonHandler, so one OnPressCollectButton
                            /// method can serve both the menu and the panel.
                            /// </summary>
                            void SetCollectButtonHandler(OnPressCollectButton handler);

                            void ShowHarvestEffect();

                            void ShowResourceGain(string resourceType, int resource);

                            void Collect();

                            void ShowExtraDetails(bool show);

                            void SetIconData(Color iconBGColor, string iconName, string districtId);
                        }

                        public interface IProducerPanel
                        {
                            void SetCollectButtonHandler(OnPressCollectButton handler);

                            void SetDistrictName(string districtName);

                            void SetWorkerCount(int workerCount, int districtWorkerCap);

                            void SetItemsPerHour(int itemsPerHour);

                            void SetResourceStorage(string resourceStorage);

                            void SetProgress(float progress);

                            /// <summary>
                            /// currentProduction has no single setter, and, as in the other panels,
                            /// SetAll leaves out the district name.
                            /// </summary>
                            void SetAll(int currentProduction, int workerCount,
                                int districtWorkerCap, int itemsPerHour, string resourceStorage,
                                float allCubesProgress);
                        }

                        public interface IPendingPanel : INetworkRequestPanel
                        {
                            void SetHeader(string panelTitle, string iconName);

                            void SetItem(string name, string imageName);

                            /// <summary>
                            /// Every cost defaults to 0, so callers pass only the costs that apply;
                            /// for example, SetCost(food: 50) leaves silver, timber, ore and stone
                            /// at 0.
                            /// </summary>
                            void SetCost(int silver = 0, int food = 0, int timber = 0,
                                int ore = 0, int stone = 0);

                            void SetTime(string timeString);

                            /// <summary>
                            /// reason has no default, so it must be passed even when enabled is
                            /// true.
                            /// </summary>
                            void SetEnabled(bool enabled, string reason);

                            void SetResourceAvailability(bool gold, bool food, bool timber, bool ore, bool stone);

                            void SetCreatePendingCallback(OnCreatePending callback);
                        }

                        /// <summary>
                        /// Adds unit count, slider cap and slider change handling on top of
                        /// IPendingPanel.
                        /// </summary>
                        public interface IRecruitmentPanel : IPendingPanel
                        {
                            void SetUnitCount(int count);

                            void SetSliderCap(int cap);

                            void SetSliderChangeCallback(OnSliderChange callback);
                        }

                        /// <summary>
                        /// Role is a string, and each of the eight stats comes as a base value with
                        /// Bonus and Max fields, as in Defense, DefenseBonus and DefenseMax; only
                        /// the MoveRatePerSecond trio is float. Because it is a struct, it is
                        /// copied when passed to SetStats.
                        /// </summary>
                        public struct TroopStats
                        {
                            public string Role;

                            public int Defense;
                            public int DefenseBonus;
                            public int DefenseMax;

                            public int Discipline;
                            public int DisciplineBonus;
                            public int DisciplineMax;

                            public float MoveRatePerSecond;
                            public float MoveRatePerSecondBonus;
                            public float MoveRatePerSecondMax;

                            public int Stealth;
                            public int StealthBonus;
                            public int StealthMax;

                            public int LethalDamage;
                            public int LethalDamageBonus;
                            public int LethalDamageMax;

                            public int NonLethalDamage;
                            public int NonLethalDamageBonus;
                            public int NonLethalDamageMax;

                            public int Panic;
                            public int PanicBonus;
                            public int PanicMax;

                            public int Disruption;
                            public int DisruptionBonus;
                            public int DisruptionMax;
                        }

                        public interface ITroopsStatsPanel
                        {
                            void SetStats(TroopStats stats);
                        }

                        /// <summary>
                        /// IRecruitmentPanel already extends IPendingPanel, so listing
                        /// IPendingPanel again adds nothing, and an implementer provides the
                        /// pending members once.
                        /// </summary>
                        public interface IUnitPanel : IPendingPanel, IRecruitmentPanel, ITroopsStatsPanel
                        {
                            void SetUpkeepTotalDisplay(int upkeep);

                            void SetUpkeepDisplay(int upkeep);

                            void SetRecruitmentState(UnitRecruitmentState state, string message);

                            void SetUnitDescription(string desc);
                        }

                        /// <summary>
                        /// Passes the tapped slot itself along with a pressed flag, so one callback
                        /// can serve every slot.
                        /// </summary>
                        public delegate void SlotTapped(ISlot slot, bool pressed);

                        /// <summary>
                        /// A slot carries its own index and a holder id string, the same kind of id
                        /// that ISlotHolder gets and sets.
                        /// </summary>
                        public interface ISlot
                        {
                            void AddTappedCallback(SlotTapped delegateCallback);

                            void SetIndex(int index);

                            int GetSlotIndex();

                            string GetHolderId();
                        }

                        public interface ITroopSlot : ISlot
                        {
                            void SetTroopSlotDetails(TroopSlotDetails details);

                            TroopSlotDetails GetTroopSlotDetails();

                            void Reset();
                        }

                        public interface ISlotHolder
                        {
                            /// <summary>
                            /// Written with the full System.Collections.Generic name because this
                            /// file imports only the widget API and UnityEngine namespaces.
                            /// ShowSlots takes a slot count and a per-row maximum, while GetSlots
                            /// takes no count.
                            /// </summary>
                            System.Collections.Generic.List<ISlot> ShowSlots(int numSlots, int maxSlotsPerRow);

                            System.Collections.Generic.List<ISlot> GetSlots();

                            string GetHolderId();

                            void SetHolderId(string holderId);
                        }
                    }
                }
            }
        }
    }
}
