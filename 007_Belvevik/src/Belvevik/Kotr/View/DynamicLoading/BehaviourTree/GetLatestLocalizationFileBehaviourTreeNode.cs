using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class GetLatestLocalizationFileBehaviourTreeNode : IBehaviourTreeNode {
		protected enum InnerState {
			todo,
			waiting,
			completed_ok,
			completed_failed
		}
		
		private InnerState _state;
		private Localization _localizationObject;
		private DynamicLoadingNGUIMediator _manager;

		public GetLatestLocalizationFileBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_localizationObject = Localization.instance;
			_manager = manager;
		}
		
		~GetLatestLocalizationFileBehaviourTreeNode(){
			Belvevik.Kotr.Events.Localization.OnLanguageLoadedToLocalizationComplete -= HandleLanguageActivationResponse;
		}

		/// <summary>
		/// The handler unsubscribes itself first, so a later load event does not change this node's
		/// result.
		/// </summary>
		private void HandleLanguageActivationResponse(bool hadError, bool localizationUpdated) {
			Belvevik.Kotr.Events.Localization.OnLanguageLoadedToLocalizationComplete -= HandleLanguageActivationResponse;
			
			if (hadError) {
				_state = InnerState.completed_failed;
				// Failure is published through the load_error keys under the version area, with
				// subtype 0 and an empty message.
				_manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_VERSION);
				_manager.SetBlackboardValue("load_error_type", null, Belvevik.Kotr.Events.Startup.DownloadIssueType.language_update_failed);
				_manager.SetBlackboardValue("load_error_subtype", null, 0);
				_manager.SetBlackboardValue("load_error_message", null, string.Empty);
			} else {
				_state = InnerState.completed_ok;
				if (localizationUpdated) {    // need to refresh the loading screen if the localization was updated
					ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
				}
			}
		}
		
		public BehaviourState Update() {
			switch (_state) {
			case InnerState.todo :
				if (_localizationObject.DefaultSet){ //wait for localization to tell us that it has the Default Table for the current set language
					Belvevik.Kotr.Events.Localization.OnLanguageLoadedToLocalizationComplete -= HandleLanguageActivationResponse;
					Belvevik.Kotr.Events.Localization.OnLanguageLoadedToLocalizationComplete += HandleLanguageActivationResponse;
					ClientSingleton.Instance.LanguageManager.Start(ClientSingleton.Instance.GameConfig.LocalizationFilesUrl);
					// The current language name is parsed into the Languages enum, so it must
					// match one of its member names.
					ClientSingleton.Instance.LanguageManager.ActivateLanguage((LanguageManager.Languages)System.Enum.Parse(typeof(LanguageManager.Languages), _localizationObject.GetCurrentLanguage()));
					if (_state == InnerState.todo) {
						_state = InnerState.waiting;
					}
				}
				return BehaviourState.BTN_RUNNING;

			case InnerState.waiting :
				return BehaviourState.BTN_RUNNING;

			case InnerState.completed_ok :
				return BehaviourState.BTN_SUCCESS;

			case InnerState.completed_failed :
				return BehaviourState.BTN_FAILURE;

			default :
				return BehaviourState.BTN_RUNNING;
			}
		}
		
		public void ResetState() {
		}
	}
}
