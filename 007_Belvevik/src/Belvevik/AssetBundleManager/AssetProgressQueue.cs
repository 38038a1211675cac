/*
 * Tracks load progress per name against a shared dictionary of loaded bundles. Progress values are
 * set through the indexer. Complete is true once every tracked name appears in the shared
 * dictionary, and Progress averages the clamped values. In editor mode both report finished.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Belvevik.AssetBundleManager
{
	public class AssetProgressQueue
	{
		private bool _isEditor;
		private Dictionary<string, AssetBundle> _assets;
		private Dictionary<string, float> _progress = new Dictionary<string, float>();
		private float _totalProgress;

		public AssetProgressQueue (ref Dictionary<string, AssetBundle> dynamicAssets, bool isEditor)
		{
			_isEditor = isEditor;
			// The caller's dictionary object is kept, so bundles added to it elsewhere change
			// Complete.
			_assets = dynamicAssets;
		}

		public bool Complete
		{
			get
			{
				if (_isEditor)
					return true;
				foreach(var asset in _progress)
				{
					if (!_assets.ContainsKey(asset.Key))
						return false;
				}

				return true;
			}
		}

		public float Progress
		{
			get
			{
				if (_isEditor)
					return 1f;

				_totalProgress = 0;
				foreach(var p in _progress)
				{
					_totalProgress += Mathf.Clamp01(p.Value);
				}

				// For example, values 0.5 and 1.4 clamp to 0.5 and 1 and average 0.75. With
				// nothing tracked, this returns 0.
				return _progress.Count > 0 ? (_totalProgress / _progress.Count) : _totalProgress;
			}
		}

		public float this[string index]
		{
			get {
				// Reading a name that is not tracked throws KeyNotFoundException, so check with
				// Contains first.
				return _progress[index];
			}
			set
			{
				_progress[index] = value;
			}
		}

		public bool Contains (string index)
		{
			return _progress.ContainsKey(index);
		}

		public bool Remove (string index)
		{
			return _progress.Remove(index);
		}
	}
}
