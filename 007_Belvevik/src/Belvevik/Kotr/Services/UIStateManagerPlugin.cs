/*
 * Connects the UI state manager library to this app by handing the library's shared context the
 * delegates it needs for logging, asset loading, cache parenting and depth. It also makes clicks
 * on the background close the topmost panel. InitStateManagerAppHooks must run before the library
 * calls any of those delegates. LoadAsset needs AssetManager to be set first.
 * SetupBackgroundClickListener expects a scene object named UIStateManagerBG to exist when it
 * runs.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Utils;
using Belvevik.StateManager.Client.Events;
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Services{
	public class UIStateManagerPlugin {
		
		public UIStateManagerPlugin ()
		{

		}

		public Belvevik.AssetBundleManager.AssetBundleManager AssetManager { get; set; }

		public void InitStateManagerAppHooks() {
			
			UIStateManagerContext.Instance.Log = Log;
			UIStateManagerContext.Instance.AssetLoader = LoadAsset;
			UIStateManagerContext.Instance.CacheParent = GetClientSingletonTransform;
			UIStateManagerContext.Instance.CalcDepth = CalcDepth;
		}

		public void SetupBackgroundClickListener() {
			GameObject bgObj = GameObject.Find("UIStateManagerBG");
			BoxCollider[] colliders = bgObj.GetComponentsInChildren<BoxCollider>();
			foreach(BoxCollider bc in colliders) {
				UIEventListener listener = UIEventListener.Get(bc.gameObject);
				listener.AddRigidBody = false;
				// Removing the handler before adding it keeps a repeated setup call from
				// registering OnBgClick twice on the same listener.
				listener.onClick -= OnBgClick;
				listener.onClick += OnBgClick;
			}
		}

		void OnBgClick(GameObject go) {
			// The topmost panel is hidden first, and only then is the background-click event
			// raised, so listeners run after the hide.
			UIStateManagerContext.Instance.UIStateManager.Invoke().HideTopmostOnBgClick();
			UIStateManagerEvents.TriggerOnPanelBackgroundClick();
		}
		
		LogLevel ToAppLogLevel(SMLogLevel libLogLevel)
		{
			LogLevel appLogLevel = LogLevel.OFF;
			switch (libLogLevel)
			{
			case SMLogLevel.WARNING:
				appLogLevel = LogLevel.WARN;
				break;
			case SMLogLevel.VERBOSE:
				appLogLevel = LogLevel.VERBOSE;
				break;
			case SMLogLevel.INFO:
				appLogLevel = LogLevel.INFO;
				break;
			case SMLogLevel.DEBUG:
				appLogLevel = LogLevel.DEBUG;
				break;
			case SMLogLevel.OFF:
			default:
				appLogLevel = LogLevel.OFF;
				break;
			}
			
			return appLogLevel;
		}

		void Log(SMLogLevel logLevel, string message)
		{
			LogLevel appLogLevel = ToAppLogLevel(logLevel);
			UIStateManagerContext context = UIStateManagerContext.Instance;
			if(context != null)
			{
				// The library's filter goes through the same mapping, so both sides compare as
				// LogLevel values. A message is written only when its level is not greater than
				// the filter's. With no context, the message is dropped.
				if(appLogLevel <= ToAppLogLevel(context.LogFilter))
					Logger.LogUi(appLogLevel, message);
			}
		}

		GameObject LoadAsset(string resourceId)
		{
			// Ids containing a slash are loaded through the asset bundle loader as a GameObject,
			// so "ui/panel" takes that path, while a plain "panel" goes through ResourcesLoad.
			if(resourceId.Contains("/")) {
				return (GameObject)AssetManager.LoadAsset(resourceId, typeof(GameObject));
			} else {
				return (GameObject)AssetManager.ResourcesLoad(resourceId);
			}
		}

		Transform GetClientSingletonTransform()
		{
			return ClientSingleton.Instance.gameObject.transform;
		}
		
		float CalcDepth(GameObject go)
		{
			// Every object gets the same depth, StateManagerUtils.MaxZPerUI, whatever go is.
			return StateManagerUtils.MaxZPerUI;
		}
	}

}
