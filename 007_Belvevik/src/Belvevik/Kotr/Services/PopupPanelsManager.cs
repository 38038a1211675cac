/*
 * Opens debug UI panels. Each Show call loads the named prefab through the AssetBundleManager,
 * instantiates a new copy, takes its panel component and calls Appear. Repeated calls therefore
 * create additional panels rather than reusing one.
 */
using UnityEngine;

namespace Belvevik.Kotr.Services
{
	public class PopupPanelsManager
	{
		public PopupPanelsManager()
		{
		}

		private NGUIDebugPanel CreateDebugConsole()
		{
			// Assumes the loaded "DebugConsolePanel" asset is a GameObject with an NGUIDebugPanel
			// component. The cast or the component call fails otherwise.
			return ((GameObject)GameObject.Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("DebugConsolePanel"))).GetComponent<NGUIDebugPanel>();
		}
		private PerformanceConsole CreatePerformanceConsole()
		{
			return ((GameObject)GameObject.Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("PerformanceConsole"))).GetComponent<PerformanceConsole>();
		}
		public string ReleaseNotesURL{ get; set;}

		public void ShowDebugConsole()
		{
			NGUIDebugPanel console = CreateDebugConsole();
			// The clone is renamed to the fixed name "DigitDebugConsole" instead of Unity's
			// default "(Clone)" suffix.
			console.gameObject.name = "DigitDebugConsole";
			console.Appear ();	
		}
		public void ShowPerformanceConsole()
		{
			PerformanceConsole console = CreatePerformanceConsole();
			console.Appear ();	
		}
	}
}
