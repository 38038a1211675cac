/*
 * Wraps PlayerPrefs with per-account key prefixes, change tracking and list storage.
 * ChangeCurrentAccount sets the prefix "<accountId>:", which every call with addUserKey true puts
 * in front of the key; such calls throw until an account is set. Setters and HasKey record the
 * unprefixed key, and Save flushes PlayerPrefs, then raises OnPlayerPrefChangedEvent once for each
 * recorded key. Lists are joined with a separator into one string, which backs both the
 * account-independent known accounts list and the per-account purchase receipts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Belvevik.Kotr.Services {

	public static class UserPrefs {

		private const string PURCHASE_RECEIPTS_KEY = "iap_receipts";
		public const string SETTLEMENT_ANIMATIONS = "settlement_animations";

		public static readonly string KEY_SET_NAME = "NameChanged_";
		public static readonly string KEY_UI_SCALING = "ui_scaling";
		public static readonly string KEY_ZOOM_SENSITIVITY = "ZoomSensitivity";
		public static readonly string KEY_GOLD_CONFIRM = "GoldConfirm_";
		public static readonly string KEY_BUILDER_LN = "ntfn_builder_queue_";
	    public static readonly string KEY_RECRUITER_LN = "ntfn_recruiter_queue_";
	    public static readonly string KEY_RESEARCHER_LN = "ntfn_researcher_queue_";
		public static readonly string KEY_WIN_PHONE_KEYBOARD = "win_phone_keyboard_";
		public static readonly string KEY_VOLUME_SOUND = "volume_sfx";
		public static readonly string KEY_VOLUME_MUSIC = "volume_music";
		public static readonly string KEY_CONFIRM_LOOT_SLOTS = "ConfirmLootSlots_";
		public static readonly string KEY_CONFIRM_DISCARD_LOOT = "DiscardLoot_";
		public static readonly string KEY_DEFENSE_REPORTS = "DefenseReports_";
		public static readonly string KEY_PUSH_NOTIFICATIONS = "recieve_push_notifications_";
		public static readonly string NOTIFICATION_UPGRADE_TIME_COMPLETE_KEY_G = "notification_upgrade_time_complete";
		public static readonly string NOTIFICATION_ACTION_TEXT_KEY_G = "notification_action_text";

		public delegate void PlayerPrefChangedEvent(string key);
		/// <summary>
		/// Subscribers receive the unprefixed key, and only when Save runs, not on each set.
		/// </summary>
		public static  event PlayerPrefChangedEvent OnPlayerPrefChangedEvent;

		/// <summary>
		/// Holds each changed key once until the next Save clears it. The list is shared by all
		/// accounts, so keys from different accounts are not told apart.
		/// </summary>
		private static List<string> _keysThatChanged = new List<string>();
		
		public static void Save()
		{
			PlayerPrefs.Save();
			TriggerKeyChangedEvents();
		}

		private static void TriggerKeyChangedEvents()
		{
			foreach(string key in _keysThatChanged)
			{
				if(OnPlayerPrefChangedEvent != null) {
					OnPlayerPrefChangedEvent(key);
				}
			}
			
			// The list is cleared after raising the events, so a key fires once per Save even if
			// it was set many times.
			_keysThatChanged.Clear();
		}
		
		private static void KeyHasChanged(string key)
		{
			// The Contains check keeps duplicates out of the list.
			if(!_keysThatChanged.Contains(key))
				_keysThatChanged.Add(key);
		}

		/// <summary>
		/// Null until ChangeCurrentAccount runs; the null check in the accessors depends on this.
		/// </summary>
		private static string _userkey = null;

		public static string GetKey(string key, bool addUserKey = true)
		{
			// This method does not check the prefix. With no account set, concatenating null gives
			// an empty prefix, so the key comes back unchanged.
			return addUserKey?_userkey + key :key;	
		}
		
		public static bool HasKey(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			
			// An existence check also records the key, so the next Save raises an event for it
			// even though nothing was written.
			KeyHasChanged(key);
			return PlayerPrefs.HasKey(addUserKey?_userkey + key:key);
		}
		
		public static void SetBool(string key, bool value, bool addUserKey = true) 
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			
			KeyHasChanged(key);
			// Booleans are stored as the ints 1 and 0; GetBool treats only 1 as true.
			PlayerPrefs.SetInt(addUserKey ?_userkey + key: key, value?1:0);
		}
		
		public static void SetInt(string key, int value, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			
			KeyHasChanged(key);
			PlayerPrefs.SetInt(addUserKey?_userkey + key: key, value);
		}
		
		public static void SetFloat(string key, float value, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			
			KeyHasChanged(key);
			PlayerPrefs.SetFloat(addUserKey? _userkey + key: key, value);
		}
		
		public static void SetString(string key, string value, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			
			KeyHasChanged(key);
			PlayerPrefs.SetString(addUserKey ? _userkey + key: key, value);
		}

		public static float GetFloat(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			// Without a default, PlayerPrefs returns 0 for a missing key.
			return PlayerPrefs.GetFloat(addUserKey? _userkey + key:key);
		}

		public static float GetFloat(string key, float defaultValue, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return PlayerPrefs.GetFloat(addUserKey? _userkey + key:key, defaultValue);
		}
		public static int GetInt(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return PlayerPrefs.GetInt(addUserKey ? _userkey + key:key);
		}
		
		public static int GetInt(string key, int defaultValue, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return PlayerPrefs.GetInt(addUserKey? _userkey + key:key, defaultValue);
		}
		
		public static bool GetBool(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return (PlayerPrefs.GetInt(addUserKey? _userkey + key:key) == 1);
		}
		
		public static string GetString(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return PlayerPrefs.GetString(addUserKey? _userkey + key:key);
		}
		
		public static string GetString(string key, string defaultValue, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			return PlayerPrefs.GetString(addUserKey? _userkey + key:key, defaultValue);
		}

		public static List<string> GetStringList(string key, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			// A missing key reads as an empty string, so a missing key and an empty saved list
			// both give null, not an empty list.
			string str = GetString(key, addUserKey);
			if(!string.IsNullOrEmpty(str))
			{
				// RemoveEmptyEntries drops blanks, so "a~:::~~:::~b" yields ["a","b"] and empty
				// strings saved in a list do not come back.
				string[] values = str.Split(new string[] { SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
				if(values.Length>0) {
					return new List<string>(values);
				}
			}
			return null;
		}

		public static void StoreReceipt(string itemid, string receipt)
		{
			
			// Each entry is the item id, then RECEIPT_SEPARATOR, then the receipt. An identical
			// entry is not added twice, but the list is saved either way, under the per-account
			// prefix.
			string receiptResult = itemid + RECEIPT_SEPARATOR + receipt;
			
			List<string> receipts = GetStringList(PURCHASE_RECEIPTS_KEY);
			if(receipts == null)
			{
				receipts = new List<string>();
			}
			
			if(!receipts.Contains(receiptResult))
			{
				receipts.Add(receiptResult);
			}
			
			SaveStringList(PURCHASE_RECEIPTS_KEY, receipts);
		}

		const string RECEIPT_SEPARATOR = "_KOTRRECEIPT_";

		const string SEPARATOR = "~:::~";

		public static void SaveStringList(string key, List<string>list, bool addUserKey = true)
		{
			if(addUserKey && _userkey == null)
			{
				throw new System.Exception("call ChangeCurrentAccount first");
			}
			StringBuilder builder = new StringBuilder();
			// Items are joined with SEPARATOR between them, so ["a","b","c"] gives "a~:::~b~:::~c"
			// and an empty list saves "". A null list throws. An item that itself contains
			// SEPARATOR comes back as several items.
			int total = list.Count;
			if(total>0) {
				builder.Append(list[0]);
				if(total>1) {
					for(int i=1; i<total; i++) {
						builder.AppendFormat("{0}{1}", SEPARATOR, list[i]);
					}
				}
			}
			// SetString records the key again; KeyHasChanged ignores the duplicate.
			KeyHasChanged(key);
			SetString(key, builder.ToString(), addUserKey);
		}

		const string KNOWN_ACCOUNTS_KEY = "known_accounts";
		
		public static List<string> GetKnownAccountIds()
		{
			return GetStringList(KNOWN_ACCOUNTS_KEY, false);
		}

		private static void SaveKnownAccountIds(List<string> accounts)
		{
			SaveStringList(KNOWN_ACCOUNTS_KEY, accounts, false);
		}
		
		public static void ChangeCurrentAccount(string currentAccountId)
		{
			// The prefix is set before known accounts are read; that list itself is stored without
			// a prefix. For example, id "42" gives the prefix "42:".
			_userkey = currentAccountId + ":";

			List<string> knownAccountIds = GetKnownAccountIds();
			if(knownAccountIds == null) {
				knownAccountIds = new List<string>();
			}

			// A new id is appended and written at once, but only to PlayerPrefs; the list only
			// grows here, and flushing still needs Save.
			if(!knownAccountIds.Contains(currentAccountId)) {
				knownAccountIds.Add(currentAccountId);
				SaveKnownAccountIds(knownAccountIds);
			}
		}
		
	}

}
