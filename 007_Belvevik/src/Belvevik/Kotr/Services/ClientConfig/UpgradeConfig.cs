/*
 * Turns one upgrade entry of the client configuration into an UpgradeConfig. FromJson asserts the
 * required fields and parses the show, scaffolding and plot arrays into AssetConfig lists. It then
 * groups hide paths by their first segment, reads the optional icon and interaction settings, and
 * passes everything to the constructor. The upgrade name is handed to every AssetConfig.FromJson
 * call.
 */
using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Services.ClientConfig
{
   public class UpgradeConfig
   {
		public UpgradeConfig(
            string name,
            List<AssetConfig> assets,
            List<AssetConfig> scaffoldAssets,
				List<AssetConfig> plotAssets,
            Dictionary<string, List<string>> hideAssets,
            int iconPositionX,
            int iconPositionY,
		    bool forceUpgradeIcon,
		    BuildingInteractionType interactionType)
      {
         this.Name = name;
         this.AssetsToShow = assets;
         this.ScaffoldAssets = scaffoldAssets;
			this.PlotAssets = plotAssets;
         this.AssetsToHide = hideAssets;
         this.IconPositionX = iconPositionX;
         this.IconPositionY = iconPositionY;
			this.ForceUpgradeIcon = forceUpgradeIcon;
			this.InteractionType = interactionType;
      }

		public string Name { get; set; }

      public List<AssetConfig> AssetsToShow { get; protected set; }
	   public List<AssetConfig> ScaffoldAssets { get; protected set; }
		public List<AssetConfig> PlotAssets { get; protected set; }
      /// <summary>
      /// Maps a parent asset name to the sub-asset names hidden under it, built from
      /// slash-separated hide paths.
      /// </summary>
      public Dictionary<string, List<string>> AssetsToHide { get; protected set; }

      public int IconPositionX { get; protected set; }
      public int IconPositionY { get; protected set; }
		public bool ForceUpgradeIcon { get; protected set; }
		public BuildingInteractionType InteractionType { get; protected set; }

	   public static UpgradeConfig FromJson(JsonNode json)
	   {
		   var name = json.GetField("name").str;
		   Utilities.Assert (name != null);
	      var scaffoldAssets = new List<AssetConfig>();

			
	      Utilities.Assert(json.HasField("show"));
			var arrayOfAssets = json.GetField("show");
			Utilities.Assert (arrayOfAssets.type == JsonNode.Type.ARRAY);
			var arrayOfScaffoldAssets = json.GetField("scaffolding");
			Utilities.Assert (arrayOfScaffoldAssets.type == JsonNode.Type.ARRAY);
			var arrayOfPlotAssets = json.GetField("plot");
			Utilities.Assert (arrayOfPlotAssets.type == JsonNode.Type.ARRAY);
			var plotAssets = new List<AssetConfig>();
			Utilities.Assert(json.HasField("icon_x"));
			// icon_x and icon_y are read as numbers and the int cast truncates toward zero, so 4.9
			// becomes 4 and -4.9 becomes -4.
			int iconPositionX = (int) json.GetField("icon_x").n;

			Utilities.Assert(json.HasField("icon_y"));
			int iconPositionY = (int) json.GetField("icon_y").n;

			var assets = new List<AssetConfig>();

			// Every show entry is parsed. The scaffolding and plot entries below are kept only
			// when they carry a type field; the others are skipped silently.
			for (var i = 0; i < arrayOfAssets.list.Count; i++)
			{
				AssetConfig asset = AssetConfig.FromJson((JsonNode)arrayOfAssets.list[i], name);
				assets.Add(asset);
			}

			for (var i = 0; i < arrayOfScaffoldAssets.list.Count; i++)
			{
				if(((JsonNode)arrayOfScaffoldAssets.list[i]).HasField("type")){
				AssetConfig scaffoldAssetConfig = AssetConfig.FromJson((JsonNode)arrayOfScaffoldAssets.list[i], name);
				scaffoldAssets.Add(scaffoldAssetConfig);
				}
			}

			for (var i = 0; i < arrayOfPlotAssets.list.Count; i++)
			{
				if(((JsonNode)arrayOfPlotAssets.list[i]).HasField("type")){
					AssetConfig scaffoldAssetConfig = AssetConfig.FromJson((JsonNode)arrayOfPlotAssets.list[i], name);
					plotAssets.Add(scaffoldAssetConfig);
				}
			}

			var assetsToHide = new Dictionary<string, List<string>>();
			
			// Parse which sub-assets need to be hidden
			if ( json.HasField( "hide" ) )
			{
				var arrayOfHideAssets = json.GetField( "hide" );
				Utilities.Assert( arrayOfHideAssets.type == JsonNode.Type.ARRAY );
				// Each hide name is split on '/' with empty pieces dropped, so "Tower/Roof" and
				// "/Tower//Flag" both use the key Tower and add Roof, then Flag, to one list in
				// array order. Only the first two pieces are used.
				var separator = new[] { '/' };
				for ( var i = 0; i < arrayOfHideAssets.list.Count; i++ )
				{
					var assetToHide = ((JsonNode)arrayOfHideAssets.list[i]).GetField( "name" ).str.Split( separator, StringSplitOptions.RemoveEmptyEntries );
					if ( assetsToHide.ContainsKey( assetToHide[0] ) )
					{
						assetsToHide[assetToHide[0]].Add( assetToHide[1] );
					}
					else
					{
						var subPart = new List<string>();
						subPart.Add( assetToHide[1] );
						assetsToHide.Add( assetToHide[0], subPart );
					}
				}
			}


			// forceUpgradeIcon defaults to false and interactionType defaults to NONE when their
			// keys are missing.
			bool forceUpgradeIcon = false;
			if (json.HasField("forceUpgradeIcon"))
			{
				forceUpgradeIcon = json.GetField("forceUpgradeIcon").b;
			}

			var interactionType = BuildingInteractionType.NONE;
			if (json.HasField("interactionType"))
			{
				// Enum.Parse is case-sensitive here and throws when the string is neither a
				// BuildingInteractionType member name nor a number.
				interactionType = (BuildingInteractionType)Enum.Parse(typeof(BuildingInteractionType), json.GetField("interactionType").str);
			}
	      return new UpgradeConfig(name, assets, scaffoldAssets, plotAssets, assetsToHide, iconPositionX, iconPositionY, forceUpgradeIcon, interactionType);
	   }
   }
}
