/*
 * Downloads the options-window settings from the platform services server and installs them in the
 * client. The first Update sets progress to 0.1, starts GetOptionsJSONBlob as a coroutine on the
 * client singleton and switches to waiting. The coroutine later sets completed_ok or
 * completed_failed, which Update turns into success or failure.
 */
using System.Collections;
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.ClientData;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class GetLatestOptionsModelBehaviourTreeNode : IBehaviourTreeNode {
		protected enum InnerState {
			todo,
			waiting,
			completed_ok,
			completed_failed
		}
		
		private InnerState _state;
		private DynamicLoadingNGUIMediator _manager;
		private string _platformUrl = "v1/products/1/settings/OptionsWindow";

		public GetLatestOptionsModelBehaviourTreeNode(DynamicLoadingNGUIMediator manager) {
			_manager = manager;
			_state = InnerState.todo;
		}

		private IEnumerator GetOptionsJSONBlob(string url) {
			using (WWW www = new WWW(url)) {
				yield return www;
				// A non-empty WWW error ends the coroutine as completed_failed before any model is
				// touched.
				if (!string.IsNullOrEmpty(www.error)) {
					_state = InnerState.completed_failed;
					yield break;
				}
				// The parsed JSON is handed to the options handler and turned into the settings
				// model, and the raw text is saved through the account service before success is
				// set.
				JsonNode optionsData = JsonObject.Parse(www.text);
				OptionsModelHandler.CurrentData = optionsData;
				ClientSingleton.Instance.SettingsModel = Belvevik.Kotr.Services.SettingsModel.SettingsModel.FromJson(optionsData);
				ClientSingleton.Instance.GameController.AccountService.SaveOptionFile(www.text);
				_state = InnerState.completed_ok;
			}
		}
		
		public BehaviourState Update() {
			switch (_state) {
			case InnerState.todo :
				_manager.PercentageComplete = 0.1f;
				string basepurl = ClientSingleton.Instance.GameConfig.PlatformServicesServerUrl;
				string fullpurl = basepurl + "/" + _platformUrl;
				ClientSingleton.Instance.StartCoroutine(GetOptionsJSONBlob(fullpurl));
				_state = InnerState.waiting;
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
			_state = InnerState.todo;
		}
	}
}
