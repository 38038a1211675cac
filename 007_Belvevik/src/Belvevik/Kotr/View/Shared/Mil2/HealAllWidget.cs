using UnityEngine;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mil2
{
    /// <summary>
    /// Shows Price and Time for completing helping all commander at once.
    /// </summary>
    public class HealAllWidget : MonoBehaviour
    {
        // The "heal all commanders" resource widget
        [SerializeField]
        private ResourcesWidget _resources;
        
        // The 'apply' button
        [SerializeField]
        private TimeButton _timeButton;
        
        // A text label to inform the player what this is.
        [SerializeField]
        private UILabel _text;
        
        /// <summary>
        /// Both children come from prefabs at runtime, so anything assigned in the inspector is
        /// replaced here.
        /// </summary>
        private void Awake()
        {

            _resources = Utilities.InstantiatePrefab("ResourcesWidget").GetComponent<ResourcesWidget>();
            _resources.transform.parent = gameObject.transform;
            _resources.transform.localPosition = new Vector3(0, 0, 5);
            _resources.transform.localScale = Vector3.one;
            // The children are placed at z = 5 and the time button 80 units under the resources.
            _resources.SetFlags(true, true, false, true, true);

            _timeButton = Utilities.InstantiatePrefab("TimeButton").GetComponent<TimeButton>();
            _timeButton.transform.parent = gameObject.transform;
            _timeButton.transform.localPosition = new Vector3(0, -80, 5);
            _timeButton.transform.localScale = Vector3.one;

			// Registers the time button under a fixed tutorial key with no additional info.
			BaseTutorialStateHandler handler = _timeButton.TutorialHandler;
			handler.FieldName = "tut_healall_button";
			handler.AdditionalInfo = null;
			handler.Value = null;
			
			handler.ReadyToRegister = true;
        }

        /// <summary>
        /// Returns the resources for external setting.
        /// </summary>
        public ResourcesWidget GetResources()
        {
            return _resources;
        }

        /// <summary>
        /// Returns the time label for post initialization.
        /// </summary>
        /// <returns></returns>
        public TimeButton GetTimeButton()
        {
            return _timeButton;
        }
    }
}
