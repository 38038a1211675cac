/*
 * An in-game debug console with two labels. The left label lists entries from
 * ClientSingleton.Instance.UnityLogErrors, filtered by type toggles and a search pattern, and
 * clicking an entry shows its detail, stack and metadata in the right label. A memory toggle
 * replaces the list with device information and the largest textures. Each toggle button keeps its
 * on/off state both in a bool and in its label colour, and every change calls Refresh, which
 * rebuilds both texts. The click handler relies on the "#id [colour]" layout that Refresh writes
 * and on firstItem as set by the last Refresh.
 */
using UnityEngine;
using System.Linq;
using Belvevik.Kotr.Services;
using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using System.Text.RegularExpressions;
using Belvevik.StateManager.API;

public class LogWindow : MonoBehaviour, IUIManaged
{
	[SerializeField]
	PrefabInstantiator _list;
	[SerializeField]
	PrefabInstantiator _content;
	[SerializeField]
	UIEventListener _exceptionListener;
	[SerializeField]
	UIEventListener _warningListener;
	[SerializeField]
	UIEventListener _logListener;
	[SerializeField]
	UIEventListener _memoryListener;
	[SerializeField]
	UIEventListener _searchListener;
	[SerializeField]
	UIInput _searchInput;
	[SerializeField]
	UIEventListener _fpsListener;
	ScrollableLabel _listLabel;
	ScrollableLabel _contentLabel;
	/// <summary>
	/// Defaults: errors and warnings are shown, while plain logs and the memory view are off.
	/// </summary>
	bool showExceptions = true;
	bool showWarnings = true;
	bool showLogs = false;
	bool showMemory = false; 
	string _output;
	string _listOutput;
	/// <summary>
	/// The first entry of the log collection at the last Refresh; list ids count from it.
	/// </summary>
	ClientSingleton.ConsoleData firstItem;

	void Awake()
	{
		_listLabel = _list.InstantiatePrefab<ScrollableLabel>();
		_contentLabel = _content.InstantiatePrefab<ScrollableLabel>();

		_listLabel.SetData(180f, 430f, "This is a test");
		_contentLabel.SetData(535f,430f,"This is a test");

		// Label colours mirror the default flags. Black means off, and the click handlers read the
		// colour to decide the new state.
		_exceptionListener.GetComponentInChildren<UILabel>().color = showExceptions ? Color.red : Color.black;
		_warningListener.GetComponentInChildren<UILabel>().color = showWarnings ? Color.yellow : Color.black;
		_logListener.GetComponentInChildren<UILabel>().color = showLogs ? Color.white : Color.black;
		_memoryListener.GetComponentInChildren<UILabel>().color = showMemory ? Color.white : Color.black;

		_exceptionListener.onClick += (GameObject go) => 
		 { 
			// A black label turns the filter on and any other colour turns it off, so each click
			// flips the state.
			if(_exceptionListener.GetComponentInChildren<UILabel>().color == Color.black)
			{
				showExceptions = true;
			}
			else
			{
				showExceptions = false;
			}
			_exceptionListener.GetComponentInChildren<UILabel>().color = showExceptions ? Color.red : Color.black;
			Refresh();
		 };
			
		_warningListener.onClick += (GameObject go) => 
		 { 
			if(_warningListener.GetComponentInChildren<UILabel>().color == Color.black)
			{
				showWarnings = true;
			}
			else
			{
				showWarnings = false;
			}
			_warningListener.GetComponentInChildren<UILabel>().color = showWarnings ? Color.yellow : Color.black;
			Refresh();
		 };
		_logListener.onClick += (GameObject go) => 
		 { 
			if(_logListener.GetComponentInChildren<UILabel>().color == Color.black)
			{
				showLogs = true;
			}
			else
			{
				showLogs = false;
			}
			_logListener.GetComponentInChildren<UILabel>().color = showLogs ? Color.white : Color.black;
			Refresh(); 
		 };
		_memoryListener.onClick += (GameObject go) => 
		 { 
			if(_memoryListener.GetComponentInChildren<UILabel>().color == Color.black)
			{
				showMemory = true;
			}
			else
			{
				showMemory = false;
			}
			_memoryListener.GetComponentInChildren<UILabel>().color = showMemory ? Color.white : Color.black;

			Refresh();
		 };
		// Both the search button and submitting the input rebuild the list with the current search
		// text.
		_searchListener.onClick += (GameObject go) => { Refresh(); };
		_searchInput.onSubmit += (string inputString) => { Refresh(); };

		// create a a click listener on the BoxCollider, so that we can dynamically get the text on a click for clipboard
		_listLabel.GetComponentInChildren<BoxCollider>().gameObject.AddComponent<UIEventListener>().onClick += (GameObject go) =>
		{
			try
			{
				// In the memory view the list label is empty, so clicks do nothing.
				if(showMemory) return;

				int strIndex = _listLabel.GetComponentInChildren<UILabel>().GetCharacterIndexAtPosition(UICamera.lastHit.point, true);
				// Takes up to 100 characters ending just before the clicked character. For
				// example, index 250 reads characters 150 to 249, and index 40 reads characters 0
				// to 39.
				string selectedIdString = _listLabel.Text.Substring(Mathf.Max(0, strIndex - 100), strIndex-100 < 0 ? strIndex : 100);
				var hashIdx = selectedIdString.LastIndexOf('#');
				// The id ends at the first colour tag "[" after "#".
				var endIdx = selectedIdString.IndexOf('[', hashIdx);
				// Skips the '#' itself so that idStr holds only the digits; for example, "#12
				// [ff0000]" gives "12".
				hashIdx++;
				string idStr = selectedIdString.Substring(hashIdx, endIdx - hashIdx);
				int idInt = -1;
				// If parsing fails, idInt becomes 0. A missing '#' or '[', or an index out of
				// range, throws and is caught below, which clears the detail text.
				Int32.TryParse(idStr, out idInt);

				List<ClientSingleton.ConsoleData> allData = ClientSingleton.Instance.UnityLogErrors.ToList();
				// Ids count from the entry that was first at the last Refresh, so that entry's
				// current position in the collection is added to find the selected entry.
				idInt = idInt + allData.IndexOf(firstItem);
				ClientSingleton.ConsoleData selected = allData[idInt];

				_output = string.Empty;

				_output += idStr + "  Time since startup: " + Time.realtimeSinceStartup.ToString("F3") + "\n\n";
				_output += "[u]" + selected.type.ToString() + " at " + selected.time.ToString("F3") + "[/u] \n\n" + selected.name + "\n\n[b]Stacktrace:[/b]\n\n";
				_output += selected.stack;
				_output += "\n\n[b]metadata:[/b]\n\n";
				foreach (string key in selected.metaData.Keys)
				{
					string output = selected.metaData[key];
					_output += key + ": " + output + "\n";
				}
			}
			catch(Exception)
			{
				_output = string.Empty;
			}
			_contentLabel.Text = _output;
		};

		// Toggles an FPSGraphC component on the UIRoot: it removes the component if present and
		// adds it otherwise.
		_fpsListener.onClick += (GameObject go) => 
		{
			UIRoot root = UnityEngine.MonoBehaviour.FindObjectOfType<UIRoot>();
			FPSGraphC fpsGraph = root.GetComponent<FPSGraphC>();
			if(fpsGraph)
			{
				UnityEngine.Object.Destroy(fpsGraph);
			}
			else
			{
				root.gameObject.AddComponent<FPSGraphC>();
			}
		};
	}

	/// <summary>
	/// Sums the profiler's runtime size of each object. When detailed, it appends each name and
	/// formatted size to output, largest first. Profiling is enabled only for the duration of the
	/// call.
	/// </summary>
	private int memoryForUnityObjectArray(UnityEngine.Object[] objects, ref string output, bool showDetailedUsage = true)
	{
		UnityEngine.Profiler.enabled = true;

		int totalMemory = 0;
		List<KeyValuePair<int, string>> sizes = new List<KeyValuePair<int, string>>();

		foreach (var obj in objects)
		{
			var size = UnityEngine.Profiler.GetRuntimeMemorySize(obj);
			totalMemory += size;

			if (showDetailedUsage)
				sizes.Add(new KeyValuePair<int, string>(size, obj.name + ": " + Utilities.FormatMemoryUsage(size) + "\n"));
		}

		if (showDetailedUsage)
		{
			// An ascending sort followed by Reverse puts the largest sizes first.
			sizes.Sort((x, y) =>
			{
				return x.Key.CompareTo(y.Key);
			});

			sizes.Reverse();

			foreach (var pair in sizes)
			{
				output += pair.Value;
			}
		}

		UnityEngine.Profiler.enabled = false;
		return totalMemory;
	}

	/// <summary>
	/// Estimates texture memory as width × height × a per-format factor ÷ 8, treating the factor as
	/// bits per pixel; unlisted formats use 1. Example: a 1024×1024 RGBA32 texture gives 1048576 ×
	/// 32 ÷ 8 = 4194304 bytes.
	/// </summary>
	private float CalcTextureSizeRuntime(Texture2D texture)
	{
		float multiplyer;
		switch (texture.format)
		{
			case TextureFormat.Alpha8:
				multiplyer = 8;
				break;
			case TextureFormat.ARGB32:
				multiplyer = 32;
				break;
			case TextureFormat.ARGB4444:
				multiplyer = 16;
				break;
			case TextureFormat.BGRA32:
				multiplyer = 32;
				break;
			case TextureFormat.DXT1:
				multiplyer = 4;
				break;
			case TextureFormat.DXT5:
				multiplyer = 8;
				break;
			case TextureFormat.ETC_RGB4:
				multiplyer = 4;
				break;
			case TextureFormat.PVRTC_RGB2:
				multiplyer = 2;
				break;
			case TextureFormat.PVRTC_RGB4:
				multiplyer = 4;
				break;
			case TextureFormat.PVRTC_RGBA2:
				multiplyer =  2;
				break;
			case TextureFormat.PVRTC_RGBA4:
				multiplyer =  4;
				break;
			case TextureFormat.RGB24:
				multiplyer = 24;
				break;
			case TextureFormat.RGB565:
				multiplyer = 16;
				break;
			case TextureFormat.RGBA32:
				multiplyer = 32;
				break;
			case TextureFormat.RGBA4444:
				multiplyer = 16;
				break;
			default:
				multiplyer = 1;
				break;
		}

		float numPixels = (float)texture.width*texture.height;
		return numPixels*multiplyer/8;
	}

	/// <summary>
	/// Builds a memory report with total system memory, native usage parsed from nativeMsg, managed
	/// GC memory, and the 30 largest Texture2D objects with names cut to 10 characters. A nativeMsg
	/// that is not a number is shown as unknown.
	/// </summary>
	private string BuildServerMemoryUsageString(string nativeMsg)
	{
		string rtnString = string.Empty;
		int totalMemory  = 0;
		int aboveCount = 30;
		List<KeyValuePair<int, string>> sizes = new List<KeyValuePair<int, string>>();

		rtnString += "\nTotalMemory: " + SystemInfo.systemMemorySize;

		long nativeMemUsage = 0;
		bool parsed = long.TryParse(nativeMsg, out nativeMemUsage);
		rtnString += "\nUsedNativeMemory: " + (parsed ?  ((float)(nativeMemUsage/1000000)).ToString() : "unknown: " + nativeMsg);

		rtnString += "\nUsedSysGCMemory: " + ((float)(System.GC.GetTotalMemory(false)/1000000)).ToString();

		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
		// The count includes every Texture type, but only Texture2D objects are sized and listed
		// below.
		rtnString += "\nTex#: " + textures.Length + string.Format(" (Top {0} follow)\n", aboveCount);
		totalMemory = 0;
		sizes.Clear();
		foreach (var obj in textures)
		{
			var tex = obj as Texture2D;
			if (tex == null)
				continue;

			var size = (int)Utilities.RoundFloatNormal(CalcTextureSizeRuntime(tex));

			totalMemory += size;
			sizes.Add(new KeyValuePair<int, string>(size, tex.name.Substring(0, Mathf.Min(10, tex.name.Length)) + ": " + Utilities.FormatMemoryUsage(size) + "\n"));
		}
		rtnString += "TOTAL tex Memory: " + Utilities.FormatMemoryUsage(totalMemory) + "\n";

		sizes.Sort((x, y) =>
		{
			return x.Key.CompareTo(y.Key);
		});

		sizes.Reverse();

		int i = 0;
		foreach (var pair in sizes)
		{
			rtnString += pair.Value;
			i++;
			// Stops after aboveCount entries, so at most 30 lines follow.
			if (i >= aboveCount)
				break;
		}

		return rtnString;
	}

	private void Refresh()
	{
		// Both texts are rebuilt from scratch. In the memory view _listOutput stays empty, which
		// clears the list label.
		_listOutput = string.Empty;
		_output = string.Empty;



		_output += "Time since startup: " + Time.realtimeSinceStartup.ToString("F3") + "\n";

		if (showMemory)
		{
			var showDetailedMemory = true;

			_output += "\nProcessorType: " + SystemInfo.processorType;
			_output += "\nProcessorCount: " + SystemInfo.processorCount;
			_output += "\nDevice-Uid: " + SystemInfo.deviceUniqueIdentifier;
			_output += "\nDevice-Model: " + SystemInfo.deviceModel;
			_output += "\nDevice-Name: " + SystemInfo.deviceName;
			_output += "\nOS: " + SystemInfo.operatingSystem;
			_output += "\nMemorySize: " + SystemInfo.systemMemorySize;
			_output += "\nGPU-Memory: " + SystemInfo.graphicsMemorySize;
			_output += "\nGPU-Name: " + SystemInfo.graphicsDeviceName;
			_output += "\nGPU-Vendor: " + SystemInfo.graphicsDeviceVendor;
			_output += "\nGPU-VendorID: " + SystemInfo.graphicsDeviceVendorID;
			_output += "\nGPU-id: " + SystemInfo.graphicsDeviceID;
			_output += "\nGPU-Version: " + SystemInfo.graphicsDeviceVersion;
			_output += "\nGPU-ShaderLevel: " + SystemInfo.graphicsShaderLevel;
			_output += "\nGPU-PixelFillrate: " + SystemInfo.graphicsPixelFillrate;
			_output += "\n\n";

			int totalMemory = 0;
			int aboveCount = 100;
			List<KeyValuePair<int, string>> sizes = new List<KeyValuePair<int, string>>();

			UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Texture));
			// The count covers all Texture objects; only Texture2D instances are sized, and the
			// 100 largest are listed.
			_output += "\nTexture count#: " + objects.Length + string.Format(" (Top {0} follow)\n", aboveCount);
			totalMemory = 0;
			sizes.Clear();
			foreach (var obj in objects)
			{
				var tex = obj as Texture2D;
				if (tex == null)
					continue;
			
				var size = (int) Utilities.RoundFloatNormal(CalcTextureSizeRuntime(tex));

				totalMemory += size;
				sizes.Add(new KeyValuePair<int, string>(size, tex.name + ": " + Utilities.FormatMemoryUsage(size) + "\n"));
			}
			_output += "TOTAL tex Memory: " + Utilities.FormatMemoryUsage(totalMemory) + "\n";

			sizes.Sort((x, y) =>
			{
				return x.Key.CompareTo(y.Key);
			});

			sizes.Reverse();

			int i = 0;
			foreach (var pair in sizes)
			{
				_output += pair.Value;
				i++;
				if (i >= aboveCount)
					break;
			}
		}
		else
		{
			// Set again on each pass; it stays null when the collection is empty.
			firstItem = null;
			// Starts at -1 so the first entry gets id 0. The counter advances before the filters
			// run, so ids match positions in the full collection, not in the filtered list.
			int count = -1;

			foreach (ClientSingleton.ConsoleData errors in ClientSingleton.Instance.UnityLogErrors)
			{
				if (firstItem == null)
					firstItem = errors;

				count++;

				if (!showExceptions)
				{
					// Exceptions, asserts and errors share one toggle.
					if (errors.type == LogType.Exception || errors.type == LogType.Assert || errors.type == LogType.Error)
						continue;
				}

				if (!showWarnings)
				{
					if (errors.type == LogType.Warning)
						continue;
				}

				if (!showLogs)
				{
					if (errors.type == LogType.Log)
						continue;
				}

				if(!string.IsNullOrEmpty(_searchInput.text))
				{

					// The search text is used as a case-insensitive regular expression, so
					// characters such as '.' or '*' keep their pattern meaning. An entry stays if
					// either its stack or its message matches.
					if (!Regex.IsMatch(errors.stack, "(" + _searchInput.text + ")" , RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
						&& !Regex.IsMatch(errors.name, "(" + _searchInput.text + ")", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
					{
						continue;
					}
				}
				

				// The "#id" followed by the colour tag is the layout that the click handler parses
				// to find the entry.
				_listOutput += "#" + count;

				switch (errors.type)
				{
					case LogType.Exception:
						_listOutput += " [" + NGUITools.EncodeColor(Color.red) + "]";
						break;
					case LogType.Assert:
						_listOutput += " [" + NGUITools.EncodeColor(Color.red) + "]";
						break;
					case LogType.Error:
						_listOutput += " [" + NGUITools.EncodeColor(Color.red) + "]";
						break;
					case LogType.Warning:
						_listOutput += " [" + NGUITools.EncodeColor(Color.yellow) + "]";
						break;
					case LogType.Log:
						_listOutput += " [" + NGUITools.EncodeColor(Color.white) + "]";
						break;
				}
					
				// Messages are cut to 100 characters, and "[-]" ends the colour started above.
				_listOutput += errors.name.Substring(0, Mathf.Min(100, errors.name.Length)) + "[-] at " + errors.time.ToString("F3") + "\n\n";
			}
		}


		_contentLabel.Text = _output;
		 _listLabel.Text = _listOutput;

	}

	public void InitUIFromCache(params object[] args)
	{
		// Each time the window is taken from cache, it is rebuilt from the current log.
		Refresh();
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
	}

	public void HideUI(OnAnimationCompleted callback)
	{
	}

	public void ReturnUIToCache()
	{
	}
}
