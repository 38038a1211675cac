/*
 * Loads the settlement atlases once, in a coroutine, from a JSON list in the asset bundles. It
 * then builds one layer GameObject per settlement asset and places it under a holder. For a still
 * asset, the mesh UVs are moved into that asset's image in its atlas. For an animated asset, the
 * UVs are left alone and sprite clips plus a player are set up instead. AddAssetToHolder reads
 * NewSettlementAtlases, so LoadAtlases must have filled it first. Each failure is appended to a
 * shared message string that GetErrorMessages returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using ClientConfig = Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Animations;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.DigitPackedTexture;
using UnityEngine;
using Belvevik.Lumberjack;

	public class SettlementBuildingsManager {
		public Belvevik.Shared.Utility.DigitPackedTexture.DigitAtlasGroup NewSettlementAtlases { get; protected set; }

		public bool AssetsReady = false;

		/// <summary>
		/// This flag is only ever set to true, so LoadAtlases starts at most one loading coroutine
		/// per instance.
		/// </summary>
		private bool _loadingStarted = false;
		/// <summary>
		/// Messages are appended, never cleared, so each logged or shown error also repeats every
		/// earlier one.
		/// </summary>
		private string _errorMessages = string.Empty;

		/// <summary>
		/// These are half the settlement's width and height; the addOffset branch turns top-left
		/// coordinates into positions relative to the centre.
		/// </summary>
		public float halfSettlementWidth = 2048f;
		public float halfSettlementHeight = 1536f;

		public SettlementBuildingsManager() { }

		public void LoadAtlases() {
			if (_loadingStarted == false && AssetsReady == false) {
				_loadingStarted = true;
				ClientSingleton.Instance.StartCoroutine(LoadAtlasesImpl());
			}
		}

		private IEnumerator LoadAtlasesImpl() {
			Logger.LogUi(LogLevel.DEBUG, "Start Initing Atlases");

			// If the group already exists, it is marked ready without loading again.
			if (NewSettlementAtlases != null) {
				AssetsReady = true;
				yield break;
			}

			NewSettlementAtlases = new DigitAtlasGroup("new_atlases");

			// Without an asset bundle manager, the group stays empty and AssetsReady stays false.
			if (ClientSingleton.Instance.AssetBundleManager != null) {
				TextAsset newAssetJsonFile = (TextAsset)ClientSingleton.Instance.AssetBundleManager.LoadAsset("atlases/new_atlas_list", typeof(TextAsset));
				JsonNode newAtlasConfigJson = new JsonNode(newAssetJsonFile.text);
				foreach (string key in newAtlasConfigJson.keys){
					// Yielding before each key spreads the loading out, one atlas per frame.
					yield return null;
					string atlasName = newAtlasConfigJson[key].str;
					// Each key maps to an atlas name that is loaded from "atlases/<name>", so key
					// "k" with value "town" loads "atlases/town".
					NewSettlementAtlases.AtlasMap.Add(key, DigitPackedAtlas.Load(string.Format("atlases/{0}", atlasName), atlasName));
				}

				AssetsReady = true;
				Logger.LogUi(LogLevel.DEBUG, "Finished Initing Atlases");
			}
		}


		public string GetErrorMessages() {
			return _errorMessages;
		}


		public MeshCollider AddAssetToHolder(ClientConfig.AssetConfig asset, GameObject holder, bool addOffset = true, bool addCollider = false, bool addColliderAsChild = false) {
			string meshFile = string.Format("meshes/{0}", asset.MeshName);

			UnityEngine.Object obj = ClientSingleton.Instance.AssetBundleManager.LoadAsset(meshFile, typeof(Mesh));

			if (obj == null) {
				_errorMessages += string.Format("SettlementManager::Unable to load mesh at {0}, check that the asset bundles have been built correctly!", meshFile);
				Logger.LogUi(LogLevel.FATAL, _errorMessages);
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Asset Bundle Error", _errorMessages);
				return null;
			}

			// Instantiate copies the mesh, so the UV and colour edits below don't touch the loaded
			// asset.
			Mesh mesh = (Mesh) UnityEngine.Object.Instantiate(obj);

			// A mesh with fewer than three vertices can't form a triangle; it returns null without
			// recording an error.
			if (mesh.vertexCount < 3) {
				return null;
			}

			Vector2[] uvCoords = mesh.uv;
			DigitPackedAtlas packedAtlas;
			GameObject layerGo;

			if (asset.Clips.Length == 0) {
				// Find atlas
				packedAtlas = NewSettlementAtlases.GetAtlasWith(asset.AssetName);
				if (packedAtlas == null) {
					_errorMessages += string.Format("SettlementManager::Unable to find an atlas containing {0}.  Check asset bundles and client-config", asset.AssetName);
					Logger.LogUi(LogLevel.FATAL, _errorMessages);
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Asset Bundle Error", _errorMessages);
					return null;
				}
				packedAtlas.LoadTexture();

				// Find correct texture in atlas
				DigitPackedAtlasImage img = packedAtlas.ImageMap[asset.AssetName];

				// Offset UVs
				for (int i = 0; i < uvCoords.Length; i++) {
					// The unit UVs are scaled to the image size, then offset: UV (0.5, 1) with
					// Width 0.25, Height 0.5 and offset (0.5, 0) becomes (0.625, 0.5).
					uvCoords[i].x *= img.Width;
					uvCoords[i].y *= img.Height;
					uvCoords[i] += img.UVOffset;
				}
			} else {
				// Find atlas
				packedAtlas = NewSettlementAtlases.GetAtlasWith(asset.Clips[0].Frames[0]);
				// The atlas is chosen by the first frame of the first clip, and every frame of
				// every clip is later looked up in this same atlas.
				if (packedAtlas == null) {
					_errorMessages += string.Format("SettlementManager::Unable to find an atlas containing {0}.  Check asset bundles and client-config", asset.Clips[0].Frames[0]);
					Logger.LogUi(LogLevel.FATAL, _errorMessages);
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Asset Bundle Error", _errorMessages);
					return null;
				}
				packedAtlas.LoadTexture();
				packedAtlas.Material.renderQueue = 2451;

				// Don't read the UVs, we'll do that per frame in code
			}

			// In the clip branch, the UVs go back unchanged; they are also kept as the player's
			// original UVs.
			mesh.uv = uvCoords;

			Color[] colours = new Color[mesh.vertexCount];
			for (int i = 0; i < mesh.vertexCount; i++) {
				// Every vertex colour starts as fully transparent black.
				colours[i] = new Color(0, 0, 0, 0);
			}
			mesh.colors = colours;

			layerGo = new GameObject(asset.LayerName);
			layerGo.layer = LayerMask.NameToLayer("Settlement");
			MeshFilter mf = layerGo.AddComponent<MeshFilter>();
			mf.sharedMesh = mesh;

			MeshCollider returnCollider = null;
			// Add collider (only to objects we're told to).
			if (addCollider) {
				if (addColliderAsChild) {
					// Create new child, assign to correct layer for dynamic obstacle avoidance.
					GameObject colliderGo = new GameObject(asset.LayerName + "_collider");
					// The collider child sits on the Default layer, while the visible mesh stays
					// on the Settlement layer.
					colliderGo.layer = LayerMask.NameToLayer("Default");

					// Set the parent
					colliderGo.transform.parent = layerGo.transform;
					colliderGo.transform.localScale = Vector3.one; 
				
					MeshFilter childMf = colliderGo.AddComponent<MeshFilter>();
					childMf.sharedMesh = mesh;

					returnCollider = colliderGo.AddComponent<MeshCollider>();
				} else {
					returnCollider = layerGo.AddComponent<MeshCollider>();
				}

				// Both collider placements share the same copied mesh as the renderer.
				returnCollider.sharedMesh = mf.sharedMesh;
			}

			Renderer r = (Renderer) layerGo.AddComponent(typeof(MeshRenderer));
			r.castShadows = false;
			r.receiveShadows = false;
			r.sharedMaterial = packedAtlas.Material;
			if (asset.Clips.Length != 0) {
				SpriteClipHolder ch = (SpriteClipHolder) layerGo.AddComponent(typeof(SpriteClipHolder));
				ch.Clips = new Dictionary<string, RuntimeClip>();
				foreach (ClipConfig cc in asset.Clips) {
					RuntimeClip rc = new RuntimeClip();
					rc.frames = new RuntimeFrame[cc.Frames.Length];
					for (int c = 0; c < cc.Frames.Length; c++) {
						DigitPackedAtlasImage img = packedAtlas.ImageMap[cc.Frames[c]];
						rc.frames[c].uvBounds = new Rect(img.UVOffset.x, img.UVOffset.y, img.Width, img.Height);
					}
					ch.Clips.Add(cc.Name, rc);
				}

				SpriteAnimPlayer sap = (SpriteAnimPlayer) layerGo.AddComponent(typeof(SpriteAnimPlayer));
				sap._originalUVs = uvCoords;
				sap.HandleCommand("MultipleFrameClip_NORMAL_ANIM", SpriteAnimPlayerCommandTypes.SAPCT_PLAY, SpriteAnimPlayerLoopType.SAPLT_LOOP,
					asset.FPS, asset.FrameOffset);
			}

			layerGo.transform.parent = holder.transform;
			layerGo.transform.localScale = Vector3.one;
			if (addOffset) {
				// With half width 2048, TopLeftX 100, half height 1536, TopLeftY 200 and Height
				// 300, the position is (-1948, 1036, ZPos).
				layerGo.transform.localPosition = new Vector3((halfSettlementWidth - asset.TopLeftX) * -1f,
					(halfSettlementHeight - asset.TopLeftY) - (asset.Height),
					(float)asset.ZPos);
			} else {
				// Without the offset, the layer is centred on the holder's origin.
				layerGo.transform.localPosition = new Vector3(-asset.Width / 2, -asset.Height / 2, (float)asset.ZPos);
			}

			// This is null unless addCollider was set.
			return returnCollider;
		}
	}
