/*
 * A static event hub for crafting: UI code subscribes handlers through the public events and other
 * code raises them through the matching Trigger methods. Each event keeps its handlers in a
 * private static delegate field, so subscriptions outlive any single object and last until they
 * are removed.
 */
using Belvevik.Kotr.Model.Items;
using UnityEngine;
using System.Collections.Generic;
using CraftingTabs = CraftingScreen.Tab;
using SceneMode = CraftingScene.SceneMode;

namespace Belvevik.Kotr.Events
{
	internal class Crafting
	{
		
		public delegate void VoidDelegate();
		public delegate void ChangeItemDelegate(ItemInfo item);
		public delegate void AddItemsDelegate(int count, ItemInfo item);
		public delegate void ScreenUIPointsDelegate(GameObject cameraAimScreenCenter, GameObject cameraAimScreenEdge);
		public delegate void OpenCraftingScreen(SceneMode mode, Dictionary<string, object> args);

		/// <summary>
		/// Static backing fields hold the multicast handler lists; they are null while nothing is
		/// subscribed.
		/// </summary>
		private static VoidDelegate _onRefineMaterials;
		private static VoidDelegate _onClearMaterials;
		private static AddItemsDelegate _onAddItems;
		private static ScreenUIPointsDelegate _onScreenUIPoints;

		private static ChangeItemDelegate _onChangeItemDelegate;

		private static OpenCraftingScreen OnOpenCraftingScreenDelegate;

		/// <summary>
		/// The explicit add and remove accessors only combine into and remove from the private
		/// field; outside code can subscribe but cannot invoke or reset it.
		/// </summary>
		public static event ChangeItemDelegate OnChangeItemDelegate
		{
			add
			{
				_onChangeItemDelegate += value;
			}
			remove
			{
				_onChangeItemDelegate -= value;
			}
		}

		public static event VoidDelegate OnRefineMaterials
		{
			add
			{
				_onRefineMaterials += value;
			}
			remove
			{
				_onRefineMaterials -= value;
			}
		}

		public static event VoidDelegate OnClearMaterials
		{
			add
			{
				_onClearMaterials += value;
			}
			remove
			{
				_onClearMaterials -= value;
			}
		}

		public static event AddItemsDelegate OnAddItems
		{
			add
			{
				_onAddItems += value;
			}
			remove
			{
				_onAddItems -= value;
			}
		}

		public static event ScreenUIPointsDelegate ScreenUIPoints
		{
			add
			{
				_onScreenUIPoints += value;
			}
			remove
			{
				_onScreenUIPoints -= value;
			}
		}

		public static event OpenCraftingScreen OnOpenCraftingScreen
		{
			add
			{
				// Removing before adding keeps one copy of a handler, so subscribing the same
				// method twice still calls it only once per trigger.
				OnOpenCraftingScreenDelegate -= value;
				OnOpenCraftingScreenDelegate += value;
			}
			remove
			{
				OnOpenCraftingScreenDelegate -= value;
			}
		}

		/// <summary>
		/// Each Trigger method does nothing when no handler is subscribed; otherwise it calls
		/// handlers in subscription order, and an exception from one stops the rest.
		/// </summary>
		public static void TriggerOnChangeItem(ItemInfo item)
		{
			if (_onChangeItemDelegate != null)
			{
				_onChangeItemDelegate(item);
			}
		}

		public static void TriggerOnRefineMaterials()
		{
			if (_onRefineMaterials != null)
			{
				_onRefineMaterials();
			}
		}

		public static void TriggerOnClearMaterials()
		{
			if (_onClearMaterials != null)
			{
				_onClearMaterials();
			}
		}

		public static void TriggerOnAddItems(int count, ItemInfo item)
		{
			if (_onAddItems != null)
			{
				_onAddItems(count, item);
			}
		}

		public static void TriggerOnScreenUIPoints(GameObject cameraAimScreenCenter, GameObject cameraAimScreenEdge)
		{
			if (_onScreenUIPoints != null)
			{
				_onScreenUIPoints(cameraAimScreenCenter, cameraAimScreenEdge);
			}
		}

		/// <summary>
		/// args defaults to null and is passed on unchanged, so handlers must accept a null
		/// dictionary.
		/// </summary>
		public static void TriggerOpenCraftingScreen(SceneMode mode, Dictionary<string, object> args = null)
		{
			if (OnOpenCraftingScreenDelegate != null)
			{
				OnOpenCraftingScreenDelegate(mode, args);
			}
		}
	}
}
