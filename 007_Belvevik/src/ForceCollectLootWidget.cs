/*
 * Shows a loot crate sprite chosen by LootTier and exposes the open button's event listener.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility;
using Object = UnityEngine.Object;

public class ForceCollectLootWidget : MonoBehaviour
{	
	[SerializeField]
	private UIEventListener _openButton = null;

	[SerializeField]
	private UISprite _lootSprite = null;

	private int _lootTier;
	public int LootTier
	{
		get { return _lootTier; }
		set 
		{
			_lootTier = value;
			// The sprite changes only when an atlas is set and the tier is at least 1; tier 3 maps
			// to "loot_crate_large_02", and LootAtlas repeats this once an atlas is assigned.
			if (_lootSprite.atlas != null && LootTier >= 1)
			{
				Utilities.ChangeSprite(_lootSprite, String.Format("loot_crate_large_{0:D2}", LootTier - 1));
			}
		}
	}

	public UIAtlas LootAtlas
	{
		get { return _lootSprite.atlas; }
		set 
		{
			_lootSprite.atlas = value;
			if (value != null && LootTier >= 1)
			{
				Utilities.ChangeSprite(_lootSprite, String.Format("loot_crate_large_{0:D2}", LootTier - 1));
			}
		}
	}

	public UIEventListener OpenChestButton
	{
		get { return _openButton; }
	}
}
