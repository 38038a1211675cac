using System.Collections;
using System.Collections.Generic;
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Services;
using UnityEngine;

namespace Belvevik.Kotr.Services {
	/// <summary>
	/// Caches textures and NGUI atlases by asset name until UnloadAll is called.
	/// </summary>
	public class TextureManager : MonoBehaviour {
		public TextureManager() { }

		public Dictionary<string,Texture> TextureDict { get; protected set; }

		private Dictionary<string, UIAtlas> AtlasDict { get; set; }

		public AssetBundleManager.AssetBundleManager AssetBundleManager { get; set; }

		private void Awake() {
			TextureDict = new Dictionary<string, Texture>();
			AtlasDict = new Dictionary<string, UIAtlas>();
		}

		/// <summary>
		/// Loads or gets a texture with the given assetName.
		/// 
		/// If the assetName contains '/', the texture will be loaded 
		/// from the asset bundles.  If it doesn't, it will be loaded
		/// from the resources.
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="assetName">Asset name.</param>
		public Texture LoadOrGetTexture(string assetName) {

			// If we don't have an asset bundle manager, return null
			if(AssetBundleManager == null){
				// Nothing is cached when there is no manager, so a later call after it is assigned
				// will still load.
				return null;
			}

			// Check if we already have it
			if(TextureDict.ContainsKey(assetName)){
				return TextureDict[assetName];
			}

			// A name containing '/' is treated as an asset bundle path, and any other name as a
			// Resources path.
			bool useAssetBundle = assetName.Contains("/");

			Texture texture = null;
			if(useAssetBundle){
				texture = AssetBundleManager.LoadAsset(assetName,typeof(Texture)) as Texture;
			}
			else{
				texture = AssetBundleManager.ResourcesLoad(assetName,typeof(Texture)) as Texture;
			}

			// A failed load caches null, so later calls return null without retrying until
			// UnloadAll is called.
			TextureDict.Add (assetName,texture);

			return texture;
		}

		/// <summary>
		/// Loads or gets an atlas with the given assetName.
		/// 
		/// If the assetName contains '/', the atlas will be loaded from the asset bundles.
		/// Otherwise, it will be loaded from the resources.
		/// </summary>
		/// <param name="assetName">Asset name.</param>
		public UIAtlas LoadOrGetAtlas(string assetName) {

			// If we don't have an asset bundle manager, return null
			if(AssetBundleManager == null){
				return null;
			}

			// Check if we already have it
			if(AtlasDict.ContainsKey(assetName)){
				return AtlasDict[assetName];
			}

			bool useAssetBundle = assetName.Contains("/");

			UIAtlas atlas = null;
			if(useAssetBundle){
				// If the load does not return a GameObject, the "as" cast gives null and
				// GetComponent throws, and nothing is cached.
				atlas = (AssetBundleManager.LoadAsset(assetName,typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
			}
			else{
				atlas = (AssetBundleManager.ResourcesLoad(assetName,typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
			}

			AtlasDict.Add (assetName,atlas);

			return atlas;
		}

		public void UnloadAll(){

			if(AssetBundleManager == null){
				return;
			}

			// Unloading goes through this instance's manager, while atlases unload through the
			// ClientSingleton manager.
			foreach (KeyValuePair<string, Texture> entry in TextureDict) {
				AssetBundleManager.UnloadAsset(entry.Value);
			}
			foreach (KeyValuePair<string, UIAtlas> entry in AtlasDict) {
				UnloadUIAtlas(entry.Value);
			}

			TextureDict.Clear();
			AtlasDict.Clear();
			// Free any assets that are no longer referenced
			Resources.UnloadUnusedAssets();
		}

		public static void UnloadUIAtlas(UIAtlas atlas)
		{
			if (atlas == null || ClientSingleton.Instance.AssetBundleManager == null)
				return;
			// Waits one frame before unloading so that widgets still using the atlas can release
			// it first.
			ClientSingleton.Instance.StartCoroutine (DelayedOneFrameCleanup (atlas));
		}

		private static IEnumerator DelayedOneFrameCleanup(UIAtlas atlas) 
		{
			yield return null;
			ClientSingleton.Instance.AssetBundleManager.UnloadAsset (atlas.spriteMaterial.mainTexture);
			// Also unloads the separate alpha texture used by split-alpha atlases.
			if (atlas.SplitAlpha || atlas.spriteMaterial.HasProperty ("_AlphaTex"))
				ClientSingleton.Instance.AssetBundleManager.UnloadAsset (atlas.spriteMaterial.GetTexture ("_AlphaTex"));
		}

		// Callback to use with unity asset bundle load
		public delegate void LoadAtlasCallback(UIAtlas atlas);

		public static void LoadUIAtlasAsync(string assetName, LoadAtlasCallback callback)
		{
			ClientSingleton.Instance.StartCoroutine (LoadUIAtlasAsyncImpl (assetName, callback));
		}

		private static IEnumerator FakeLoadUIAtlasAsyncImpl(string assetName, LoadAtlasCallback callback)
		{
			// Adjust as required to surface issues around laggy/high-latency loads, or empty textures.
			// Normal range: 0.5, 1.5
			yield return new WaitForSeconds(Random.Range(2f, 3f));

			if (callback != null)
				callback (LoadUIAtlas (assetName));
		}

		private static IEnumerator LoadUIAtlasAsyncImpl(string assetName, LoadAtlasCallback callback)
		{
			AssetBundleRequest temp = ClientSingleton.Instance.AssetBundleManager.LoadAssetAsync(assetName, typeof(UIAtlas));
			
			yield return temp;

			// A callback can receive null when the loaded asset is not a UIAtlas.
			if (callback != null)
				callback(temp.asset as UIAtlas);
		}

		public static UIAtlas LoadUIAtlas(string assetName) {
			UIAtlas atlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset(assetName, typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
			// Could be removed - iOS shader variants will not work in editor, but this may save time.
			atlas.spriteMaterial.shader = Shader.Find (atlas.spriteMaterial.shader.name);
			return atlas;
		}

	}

}
