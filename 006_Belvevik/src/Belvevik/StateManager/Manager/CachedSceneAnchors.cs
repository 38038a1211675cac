using System;
using System.Collections.Generic;
using Belvevik.StateManager.Client;
using UnityEngine;

namespace Belvevik.StateManager.Manager
{
	/// <summary>
	/// Class to find and cache scene anchors
	/// </summary>
	public class CachedSceneAnchors
	{
		private Dictionary<SceneAnchor, Transform> _sceneAnchors;

		public CachedSceneAnchors()
		{
			// Capacity is sized to the number of SceneAnchor values, since the cache holds at most
			// one transform per anchor type.
			_sceneAnchors = new Dictionary<SceneAnchor, Transform>(Enum.GetValues(typeof(SceneAnchor)).Length);
			Reset();
		}

		#region AnchorTypeString

		public static readonly string BOTTOM_CENTER_STR = "BottomAnchor";
		public static readonly string BOTTOM_LEFT_STR = "BottomLeftAnchor";
		public static readonly string BOTTOM_RIGHT_STR = "BottomRightAnchor";
		public static readonly string CENTER_STR = "CenterAnchor";
		public static readonly string LEFT_STR = "LeftAnchor";
		public static readonly string RIGHT_STR = "RightAnchor";
		public static readonly string TOP_CENTER_STR = "TopAnchor";
		public static readonly string TOP_LEFT_STR = "TopLeftAnchor";
		public static readonly string TOP_RIGHT_STR = "TopRightAnchor";

		#endregion

		/// <summary>
		/// Clear the internal cache
		/// </summary>
		public void Reset()
		{
            _sceneAnchors.Clear();
        }

		/// <summary>
		/// Util method to convert an anchor type to its string representation
		/// </summary>
		/// <param name="anchorType"> Type of anchor to convert to a string </param>
		/// <returns> String associated with this anchor type </returns>
		public string AnchorTypeToString(SceneAnchor anchorType)
		{
			// Stays null for any value without a case, so such a type has no tag string.
			string str = null;

			switch (anchorType)
			{
				case SceneAnchor.BOTTOM_CENTER:
					str = BOTTOM_CENTER_STR;
					break;
				case SceneAnchor.BOTTOM_LEFT:
					str = BOTTOM_LEFT_STR;
					break;
				case SceneAnchor.BOTTOM_RIGHT:
					str = BOTTOM_RIGHT_STR;
					break;
				case SceneAnchor.CENTER:
					str = CENTER_STR;
					break;
				case SceneAnchor.LEFT:
					str = LEFT_STR;
					break;
				case SceneAnchor.RIGHT:
					str = RIGHT_STR;
					break;
				case SceneAnchor.TOP_CENTER:
					str = TOP_CENTER_STR;
					break;
				case SceneAnchor.TOP_LEFT:
					str = TOP_LEFT_STR;
					break;
				case SceneAnchor.TOP_RIGHT:
					str = TOP_RIGHT_STR;
					break;
			}

			return str;
		}

		/// <summary>
		/// Find and return a scene anchor (notification anchor) with the given type.
		/// </summary>
		/// <param name="anchorType"> The type of scene anchor to try and find.</param>
		/// <returns>The transform associated with the requested anchor type. Null if it can't be found</returns>
		public Transform Get(SceneAnchor anchorType)
		{
			// A hit returns the stored transform without searching the scene again, even if that
			// object has since been destroyed; call Reset after a scene change to drop stale
			// entries.
			if (_sceneAnchors.ContainsKey(anchorType))
			{
				return _sceneAnchors[anchorType];
			}

			// Anchors are found by tag, so each anchor object must carry the tag string for its
			// type.
			GameObject go = GameObject.FindGameObjectWithTag(AnchorTypeToString(anchorType));

			if (go == null)
			{
				// Misses are not cached, so a later call searches again and can pick up an anchor
				// that appears afterwards.
				return null;
			}
			
			_sceneAnchors[anchorType] = go.transform;
			return go.transform;
		}
	}
}
