/*
 * Shows one of four child widgets for a troop recruit slot, chosen by the Mode value. Awake
 * instantiates every widget from its holder. After that, the TroopMode setter or UpdateMode
 * switches visibility so that only the widget matching the mode is active. Callers read the
 * widgets through the getters to fill them, which works only after Awake has run.
 */
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    public class TroopStateButton : MonoBehaviour
    {
        public enum Mode {
            RECRUIT,
            CANT_AFFORD,
            REQUIRES_BUILDING,
            QUEUE_FULL
        }
        [SerializeField]
        private Mode _mode = Mode.RECRUIT;
        [SerializeField]
        private PrefabInstantiator _recruitHolder;
        [SerializeField]
        private PrefabInstantiator _cantAffordHolder;
        [SerializeField]
        private PrefabInstantiator _requiresBuildingHolder;
        [SerializeField]
        private PrefabInstantiator _viewQueuesHolder;

        private TimeButton _timeButton;
        private BuyResourcesButton _buyResourcesWidget;
        private RecruitLockedRequirement _requirementWidget;
        private ViewQueuesButton _viewQueuesButton;

        public Mode TroopMode
        {
            get { return _mode; }
            // Assigning the current mode again does nothing, so the widgets are toggled only on a
            // real change.
            set { if (_mode != value)
                {
                    _mode = value;
                    UpdateMode();
                }
            }
        }

        void Awake()
        {
            _timeButton = _recruitHolder.InstantiatePrefab<TimeButton>();
            _buyResourcesWidget = _cantAffordHolder.InstantiatePrefab<BuyResourcesButton>();
            _requirementWidget = _requiresBuildingHolder.InstantiatePrefab<RecruitLockedRequirement>();
            _viewQueuesButton = _viewQueuesHolder.InstantiatePrefab<ViewQueuesButton>();
            _viewQueuesButton.LocalizedLabelText = L10NUtils.Localize("view_queues_recruiters_description");
            // If the serialized mode is already RECRUIT, the setter skips UpdateMode. The explicit
            // call below is what makes the widgets start with the right visibility.
            TroopMode = Mode.RECRUIT;
            UpdateMode();
        }

        void UpdateMode()
        {
            // Each line compares against a different mode, and every mode has one widget, so
            // exactly one widget ends up active.
            _timeButton.gameObject.SetActive(_mode == Mode.RECRUIT);
            _buyResourcesWidget.gameObject.SetActive(_mode == Mode.CANT_AFFORD);
            _requirementWidget.gameObject.SetActive(_mode == Mode.REQUIRES_BUILDING);
            _viewQueuesButton.gameObject.SetActive(_mode == Mode.QUEUE_FULL);
        }

        public TimeButton GetRecruitWidget()
        {
            return _timeButton;
        }
        
        public RecruitLockedRequirement GetRequirementWidget()
        {
            return _requirementWidget;
        }
        
        public BuyResourcesButton GetResourcesWidget()
        {
            return _buyResourcesWidget;
        }

        public ViewQueuesButton GetViewQueuesButton()
        {
            return _viewQueuesButton;
        }
    }
}
