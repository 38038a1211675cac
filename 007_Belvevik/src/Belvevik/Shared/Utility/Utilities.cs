using System;
using System.Collections.Generic;
using System.Globalization;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI.Widget;
using Belvevik.Shared.UI.Widget.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using System.Security.Cryptography;
using System.Text;
using static Belvevik.Kotr.Model.Platform.UserAccount;
using Belvevik.Kotr.Buffs;
using UnityEngine;

namespace Belvevik.Shared.Utility
{
    public class Utilities
    {
        private const float UISourceWidth = 940f;
        private const float UISourceHeight = 540f;

        //PVE Resource Types
        public static readonly string RACE_EARTH_CLAN = "EARTH_CLAN";
        public static readonly string RACE_CELESTIALS = "CELESTIALS";
        public static readonly string RACE_TRINITY = "TRINITY";

        //Fixed Watchtower ID
        public static readonly string WATCHTOWER_UPGRADE_ID = "WATCHTOWER";
        public static readonly string BLACKSMITH_UPGRADE_ID = "CRAFTING_YARD";
        public static readonly string WATCHTOWER_UPGRADE_LVL_PREFIX = "TOWER";

        public static UnityEngine.Color DisabledTextColor = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1f);

        //SHARED_COLORS
        public static UnityEngine.Color TravellingPathColor = new UnityEngine.Color(0f, 0.392f, 0.533f, 1f);
        public static UnityEngine.Color AttackingPathColor = new UnityEngine.Color(0f, 0.392f, 0.533f, 1f);
        public static UnityEngine.Color IncomingDetectedPathColor = new UnityEngine.Color(0.824f, 0f, 0f, 1f);
        public static UnityEngine.Color ReturningPathColor = new UnityEngine.Color(0.953f, 0.929f, 0.902f, 1f);
        public static UnityEngine.Color StationedPathColor = new UnityEngine.Color(0f, 0.42f, 0.031f, 1f);
        public static UnityEngine.Color DefaultPathColor = new UnityEngine.Color(0.156f, 0.149f, 0.137f, 0.25f);
        public static UnityEngine.Color PublicPathColor = new UnityEngine.Color(0.156f, 0.149f, 0.137f, 0.25f);
        public static UnityEngine.Color IncomingUndetectedPathColor = new UnityEngine.Color(0.156f, 0.149f, 0.137f, 0.25f);
        public static UnityEngine.Color HiddenPublicPathColor = new UnityEngine.Color(0.156f, 0.149f, 0.137f, 0);
        public static UnityEngine.Color PassingWatchTowerPathColor = new UnityEngine.Color(0.494f, 0.341f, 0.161f, 1f);
        public static UnityEngine.Color CompleteGreenColor = new UnityEngine.Color(0.529f, 0.843f, 0f, 1f);

        //KOTR_COLORS
        public static UnityEngine.Color KOTR_Transparent_Color = new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.0f);
        public static UnityEngine.Color KOTR_Hud_Color = new UnityEngine.Color(0.07059f, 0.07059f, 0.07059f, 1.0f);
        public static UnityEngine.Color KOTR_Navy_Color = new UnityEngine.Color(0.2f, 0.4f, 0.6f, 1.0f);
        public static UnityEngine.Color KOTR_Grey_Color = new UnityEngine.Color(0.46667f, 0.46667f, 0.46667f, 1.0f);
        public static UnityEngine.Color KOTR_LightGrey_Color = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1.0f);
        public static UnityEngine.Color KOTR_Blue_Color = new UnityEngine.Color(0.41176f, 0.84314f, 1.0f, 1.0f);
        public static UnityEngine.Color KOTR_Green_Color = new UnityEngine.Color(0.52941f, 0.84314f, 0.0f, 1.0f);
        public static UnityEngine.Color KOTR_Red_Color = new UnityEngine.Color(0.88235f, 0.00000f, 0.0f, 1.0f);
        public static UnityEngine.Color KOTR_Red_Color_On_Light = new UnityEngine.Color((253 / 255f), (43 / 255f), (21 / 255f), 1.0f);
        public static UnityEngine.Color KOTR_Light_Grey_For_Attack_Screen = new UnityEngine.Color((172 / 255f), (172 / 255f), (172 / 255f), 1.0f);
        public static UnityEngine.Color KOTR_Yellow_Color = new UnityEngine.Color(1.0f, 0.84314f, 0.21569f, 1.0f);
        public static UnityEngine.Color KOTR_Tan_Color = new UnityEngine.Color(0.47059f, 0.40784f, 0.34510f, 1.0f);
        public static UnityEngine.Color KOTR_Brown_Color = new UnityEngine.Color(0.33333f, 0.26667f, 0.2f, 1.0f);
        public static UnityEngine.Color KOTR_Dark_Color = new UnityEngine.Color(0.1f, 0.1f, 0.1f, 1.0f);
        public static UnityEngine.Color KOTR_Warning_Orange = new UnityEngine.Color(1.0f, 0.68235296f, 0f, 1.0f);
        public static UnityEngine.Color KOTR_Parchement_Brown = new UnityEngine.Color(0.22745098f, 0.1764706f, 0.03137255f, 1.0f);
        public static UnityEngine.Color KOTR_Parchement_Light_Brown = new UnityEngine.Color(0.4f, 0.34117648f, 0.2509804f, 1f);
        public static UnityEngine.Color KOTR_DarkGreen_Color = new UnityEngine.Color(0.211f, 0.352f, 0.027f, 1.0f);
        public static UnityEngine.Color KOTR_FOOD_Color = new UnityEngine.Color(0.776470596f, 0.925490201f, .141176477f, 1.0f);
        public static UnityEngine.Color KOTR_TIMBER_Color = new UnityEngine.Color(0.28627452f, 0.7647059f, 0.101960786f, 1f);
        public static UnityEngine.Color KOTR_ORE_Color = new UnityEngine.Color(0.92941177f, 0.57254905f, 0.22352941f, 1f);
        public static UnityEngine.Color KOTR_STONE_Color = new UnityEngine.Color(0.7372549f, 0.827451f, 1f, 1f);
        public static UnityEngine.Color KOTR_SILVER_Color = UnityEngine.Color.white;
        public static UnityEngine.Color KOTR_Alliance_Own_Color = new UnityEngine.Color(0.4f, 0f, 0.4f, 1f);
        public static UnityEngine.Color KOTR_Alliance_Other_Color = new UnityEngine.Color(1f, 0.2f, 0f, 1f);
        public static UnityEngine.Color KOTR_Alliance_OnBlack_Own_Color = new UnityEngine.Color(0.8f, 0f, 0.8f, 1f);
        public static UnityEngine.Color KOTR_Alliance_OnBlack_Other_Color = new UnityEngine.Color(255f, 0.3764706f, 0f, 1f);
        public static UnityEngine.Color KOTR_Alliance_Chat_Color = new UnityEngine.Color(0.8f, 0, 0.8f, 1f);
        public static UnityEngine.Color KOTR_Global_Chat_Color = new UnityEngine.Color(0.78431374f, 0.78431374f, 0.78431374f, 1f);
        public static UnityEngine.Color KOTR_WhiteHalfOpacity_Color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, .50f);
        public static UnityEngine.Color KOTR_CommanderXP = new UnityEngine.Color(0f, 0.67058825f, 0.84313726f);
        public static UnityEngine.Color KOTR_ArmySize = new UnityEngine.Color(0.8117647f, 0.9254902f, 0.95686275f);
        public static UnityEngine.Color KOTR_ArmySize_Increase = new UnityEngine.Color(0.20784314f, 0.9137255f, 0.07058824f);
        public static UnityEngine.Color KOTR_ArmySize_Decrease = new UnityEngine.Color(0.5921569f, 0.5921569f, 0.5921569f);
        public static UnityEngine.Color KOTR_ArmySize_Injured = new UnityEngine.Color(1.0f, 0.0f, 0.0f);

        //Text Color
        public static string COLOR_KOTR_Hud = "[121212]";
        public static string COLOR_KOTR_Navy = "[336699]";
        public static string COLOR_KOTR_Grey = "[777777]";
        public static string COLOR_KOTR_LightGrey = "[999999]";
        public static string COLOR_KOTR_Blue = "[69d7ff]";
        public static string COLOR_KOTR_Green = "[87d700]";
        public static string COLOR_KOTR_Red = "[e10000]";
        public static string COLOR_KOTR_Yellow = "[ffd737]";
        public static string COLOR_KOTR_Tan = "[786858]";
        public static string COLOR_KOTR_Brown = "[554433]";
        public static string COLOR_End = "[-]";
        public static string COLOR_Red = "[cc0000]";
        public static string COLOR_Orange = "[db751b]";
        public static string COLOR_NotificationOrange = "[f99807]";
        public static string COLOR_Yellow = "[ffff00]";
        public static string COLOR_Green = "[00FF00]";
        public static string COLOR_Blue = "[1b819e]";
        public static string COLOR_Grey = "[bbbbbb]";
        public static string COLOR_GreyBlue = "[67cdff]";
        public static string COLOR_DarkGrey = "[666666]";
        public static string COLOR_White = "[ffffff]";
        public static string COLOR_Brown = "[6d4319]";
        public static string COLOR_Gold = "[e1be47]";
        public static string COLOR_CompleteGreen = "[87d700]";
        public static string COLOR_Alliance_own = "[cc00cc]";
        public static string COLOR_Alliance_other = "[ff3300]";
        public static string COLOR_Gold2 = "[e7960a]";

        //Screen information
        public static float ExpectedScreenWidth = 1024f;
        public static float ExpectedScreenHeight = 768f;

        public static string DISTRICT_CIVIC = "CIVIC";
        public static string DISTRICT_KEEP = "KEEP";
        public static string DISTRICT_FOOD_PRODUCTION = "FOOD_PRODUCTION";
        public static string DISTRICT_ORE_PRODUCTION = "ORE_PRODUCTION";
        public static string DISTRICT_STONE_PRODUCTION = "STONE_PRODUCTION";
        public static string DISTRICT_TIMBER_PRODUCTION = "TIMBER_PRODUCTION";
        public static string DISTRICT_WATCHTOWER = "WATCHTOWER";

        //Resource related string references
        public static string PVE_TIMBER = "WOOD";
        public static string PVE_ORE = "ORE";
        public static string PVE_STONE = "STONE";
        public static string PVE_FOOD = "FOOD";
        public static string PVE_SILVER = "SILVER";

        //General modifier types
        public static string GENERAL_MODIFIER_INNER_DEF = "inner_defense";
        public static string GENERAL_MODIFIER_OUTER_DEF = "outer_defense";
        public static string GENERAL_MODIFIER_DEF_EFFICENCY = "defense_efficency";
        public static string UnviewedReportPrefId = "UnviewedScoutReport_";

        //Sound Effect definition
        private static string AUDIO_CLIP_NOTIFACTION_DISTRICT_COMPLETE = "sfx/district_upgrade_complete";
        private static string AUDIO_CLIP_NOTIFACTION_INCOMING_ATTACK = "sfx/incoming_attack";
        private static string AUDIO_CLIP_NOTIFACTION_GENERIC = "sfx/General_Notification";

        private static readonly string SelDuMer = "SALT_PLACEHOLDER";
        private static readonly string APPLIES_TO_ALL_KEY = "crafting_item_type_applies_to_all";
        private static readonly string APPLIES_TO_TYPE_KEY = "crafting_item_type_applies_to_type_{0:D4}";
        private static readonly string APPLIES_TO_UNIT_KEY = "crafting_item_type_applies_to_unit_{0:D4}";

        private static readonly string SITUATION_KEY = "crafting_item_type_situation_{0:D4}";

        private static readonly string NEGATIVE_BUFF_VALUE = "crafting_item_type_negative_buff";
        private static readonly string POSITIVE_BUFF_VALUE = "crafting_item_type_positive_buff";
        private static readonly string BUFF_TYPE = "crafting_item_type_buff_type_{0:D4}";
        private static readonly string APPLIES_TO_PREFIX = "crafting_items_inv_applies_to";
        private static readonly string SITUATION_PREFIX = "crafting_items_inv_situation";

        /// <summary>
        /// Gets the item set color based on the provided item set id
        /// </summary>
        /// <param name="itemSetId">Item set id to key off of to send back color</param>
        /// <returns>Item set color</returns>
        public static string ItemSetTextColor(int itemSetId)
        {
            // Value
            if (itemSetId == 1) { return "[cda480]"; }
            else if (itemSetId == 2) { return "[ea2005]"; }
            else if (itemSetId == 3) { return "[43a0db]"; }
            else if (itemSetId == 4) { return "[a3d800]"; }
            else if (itemSetId == 5) { return "[fe7b12]"; }
            else if (itemSetId == 6) { return "[a2ffe6]"; }
            else if (itemSetId == 7) { return "[ffce39]"; }
            else if (itemSetId == 8) { return "[9960ff]"; }

            return "[cda480]";
        }

        /// <summary>
        /// Gets the crafting material rarity color hex string based on the provided rarity level
        /// </summary>
        /// <param name="rarityLevel">Rarity level to key off of to send back color</param>
        /// <returns>Rarity color</returns>
        public static string MaterialRarityTextColor(int rarityLevel)
        {
            // Rarity color
            if (rarityLevel == 1)
            {
                return "[bbbbbb]";
            }
            else if (rarityLevel == 2)
            {
                return "[cc9999]";
            }
            else if (rarityLevel == 3)
            {
                return "[f48e28]";
            }
            else if (rarityLevel == 4)
            {
                return "[ffd737]";
            }
            else if (rarityLevel == 5)
            {
                return "[99ccc9]";
            }
            else if (rarityLevel == 6)
            {
                return "[33cc33]";
            }
            else if (rarityLevel == 7)
            {
                return "[468cff]";
            }
            else if (rarityLevel == 8)
            {
                return "[9966ff]";
            }
            else if (rarityLevel == 9)
            {
                return "[ff00ba]";
            }
            else if (rarityLevel == 10)
            {
                return "[ff0000]";
            }

            // Return rarity 1 hex color
            return "[bbbbbb]";
        }
        

        // Gets the resource default color definition based on the provided resource type
        // <param name="resourceType">The resource type</param>
        public static Color GetResourceColor(ResourceTypes resourceType)
        {
            switch (resourceType)
            {
                case ResourceTypes.FOOD:
                    return KOTR_FOOD_Color;

                case ResourceTypes.ORE:
                    return KOTR_ORE_Color;

                case ResourceTypes.STONE:
                    return KOTR_STONE_Color;

                case ResourceTypes.TIMBER:
                    return KOTR_TIMBER_Color;
            }

            return Color.white;
        }

        /// <summary>
        /// Gets the commander spec bitmask for the current platform
        /// </summary>
        /// <returns></returns>
        public static CommanderSpec.Platform GetCurrentPlatformMask()
        {
            CommanderSpec.Platform platformMask = CommanderSpec.Platform.ANDROID;
#if UNITY_IPHONE
            platformMask = CommanderSpec.Platform.iOS;
#endif
            return platformMask;
        }

        public static float GetiOSMajorVersion()
        {
            float result = -1;
            string versionStr = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            float.TryParse(versionStr.Split('.')[0], out result);
            
            return result;
        }

        /// <summary>
        /// Checks if we are running in the editor or if we are in a mobile environment.
        /// </summary>
        /// <returns><c>True</c> if we are running in the editor, <c>false</c> otherwise</returns>
        public static bool InEditor()
        {
            return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
        }

        public static bool InFlashRuntime() {
            return Application.platform == RuntimePlatform.FlashPlayer && !InEditor();
        }

        /// <summary>
        /// Utility method that test to see if the device is a mobile device, to help with logic when we need to account for screen size differences
        /// </summary>
        /// <returns><c>True</c> if we are in a mobile environment, <c>false</c> otherwise (editor or flash)</returns>
        public static bool InMobileRuntime()
        {
            return (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.WP8Player) && !InEditor();
        }

        /// <summary>
        /// Returns the ideal screen size based on UI dimensions
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetIdealScreenSize()
        {
            return new Vector2(ExpectedScreenWidth, ExpectedScreenHeight);
        }

        //One call to attach a sprite, reposition the sprite, and reset its size
        public static void ChangeSprite(UISprite sprite, string spriteName)
        {
            if (sprite.atlas == null || sprite.atlas.GetSprite(spriteName) == null)
            {
                Logger.LogUi(LogLevel.FATAL, "Utilities::ChangeSprite, SpriteName not found : " + spriteName);
                return;
            }
            
            sprite.spriteName = spriteName;
            bool isTexCoord = sprite.atlas.coordinates == UIAtlas.Coordinates.TexCoords;
            sprite.width = Mathf.RoundToInt(Mathf.Abs(sprite.GetAtlasSprite().inner.width * (isTexCoord ? sprite.atlas.texture.width : 1))) / sprite.GetAtlasSprite().HDIntModifer;
            sprite.height = Mathf.RoundToInt(Mathf.Abs(sprite.GetAtlasSprite().inner.height * (isTexCoord ? sprite.atlas.texture.height : 1))) / sprite.GetAtlasSprite().HDIntModifer;
        }

        //Static method that will return an array of UV coors, centered assuming a local origin of 0,0
        public static Vector2[] GetSpriteUVs(Rect uvs)
        {
            return new Vector2[]
            {
                new Vector2(uvs.xMin, uvs.yMin),
                new Vector2(uvs.xMax, uvs.yMax),
                new Vector2(uvs.xMax, uvs.yMin),
                new Vector2(uvs.xMin, uvs.yMax)
            };
        }

        #region Alert Methods
        /// <summary>
        /// Show an input alert with the term of services body text && term of services privacy policy body text
        /// </summary>
        /// <param name="callback">The method to call when the input alert has been dismissed.</param>
        /// <returns>None</returns>
        public static void ShowTOSAlert(TOSAlert.InputAlertDismissedCallBack callback)
        {
            var alert = ClientSingleton.Instance.UIStateManager.InstantiateUI(
                "TOSDialog",
                new object[]
                {
                    callback
                }
            );

            ClientSingleton.Instance.UIStateManager.ShowUI(alert);
        }

        /// <summary>
        /// Show an input alert with the provided title and body text
        /// </summary>
        /// <param name="callback">The method to call when the input alert has been dismissed.</param>
        /// <returns>None</returns>
        public static void ShowInputAlert(string localizedTitle, string localizedBodyText, string defaultInput, int maxChars, bool stripSpaces, InputAlert.InputAlertDismissedCallBack callback)
        {
            var alert = ClientSingleton.Instance.UIStateManager.InstantiateUI(
                "InputDialog",
                new object[]
                {
                    localizedBodyText,
                    localizedTitle,
                    defaultInput,
                    callback,
                    maxChars,
                    stripSpaces
                }
            );

            ClientSingleton.Instance.UIStateManager.ShowUI(alert);
        }

        /// <summary>
        /// Show an alert with the provided title and body text
        /// </summary>
        /// <param name="alertType">The type of alert (ok / ok cancel)</param>
        /// <param name="localizedTitle">The title that will display at the top of the alert.</param>
        /// <param name="localizedBodyText">The body that will display at the top of the alert.</param>
        /// <returns>None</returns>
        public static void ShowAlert(Alert.AlertType alertType, string localizedTitle, string localizedBodyText, long timeLeft = 0)
        {
            ShowAlert(alertType, localizedTitle, localizedBodyText, null, timeLeft);
        }

        /// <summary>
        /// Show an alert with the provided title and body text
        /// </summary>
        /// <param name="alertType">The type of alert (ok / ok cancel)</param>
        /// <param name="localizedTitle">The title that will display at the top of the alert.</param>
        /// <param name="localizedBodyText">The body that will display at the top of the alert.</param>
        /// <param name="callback">The method to call when the alert has been dismissed.</param>
        /// <returns>None</returns>
        public static void ShowAlert(Alert.AlertType alertType, string localizedTitle, string localizedBodyText, Alert.AlertDismissedCallBack callback, long timeLeft = 0, bool showAsPanel = false)
        {
            GameObject alert = null;
            if (showAsPanel)
            {
                ControllerData data = new ControllerData();
                data.Anchor = SceneAnchor.TOP_LEFT;
                data.Animated = false;
                data.AutoCacheAfterHide = true;
                data.CloseOnBgClick = true;
                data.HasBgCollider = true;
                data.IgnoreBackButton = false;
                data.TypeOfUI = UITypes.PANEL;
                alert = ClientSingleton.Instance.UIStateManager.InstantiateUI(
                    "Dialog",
                    data,
                    new object[]
                {
                    localizedBodyText,
                    localizedTitle,
                    alertType,
                    callback,
                    timeLeft,
                }
                    );
            }
            else
            {
                alert = ClientSingleton.Instance.UIStateManager.InstantiateUI(
                    "Dialog",
                    new object[]
                    {
                        localizedBodyText,
                        localizedTitle,
                        alertType,
                        callback,
                        timeLeft,
                    }
                );
            }


            ClientSingleton.Instance.UIStateManager.ShowUI(alert);
        }

        #endregion

        /// <summary>
        /// Utility method that determines if we need to use double scale or not
        /// </summary>
        /// <returns><c>True</c> if we need to use player double scaling (this might require scaling UI by 2x), <c>false</c> otherwise</returns>
        public static bool RequiresMobileDoubleScale()
        {

			if (UIRoot.ScaleUIToFit)
			{
				return true;
			}

			return Screen.height > 1000 && GetScreenDPI() > 250;
        }

        /// <summary>
        /// Utility method that returns the screen size, and
        /// accounts for the differences in retina and non retina screen sizes
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetNonRetinaScreenSize()
        {
			if(UIRoot.ScaleUIToFit)
			{
				return new Vector2(Screen.width * GetInputScale(), Screen.height * GetInputScale());
			}
            if (RequiresMobileDoubleScale())
            {
                return new Vector2(Screen.width * GetInputScale(), Screen.height * GetInputScale());
            }
            else
            {
                return new Vector2(Screen.width, Screen.height);
            }
        }

        /// <summary>
        /// Utility method that returns the screen dpi
        /// </summary>
        /// <returns></returns>
        public static float GetScreenDPI()
        {
			return Screen.dpi;
        }

        /// <summary>
        /// Utility method that returns a vector2 containing the values used to scale touch input, to help get ideal screen to fit the Expected Resolution
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetInputScaleVector()
        {
            return new Vector2(Utilities.ExpectedScreenWidth / Screen.width, Utilities.ExpectedScreenHeight / Screen.height);
        }

        /// <summary>
        /// Utility method that returns a float representing the scale that we should be using to properly scale device specific inputs in mobile environments.
        /// </summary>
        /// <returns>The input scale.</returns>
        public static float GetInputScale()
        {
			if( UIRoot.ScaleUIToFit)
			{
				return 1f/Mathf.Min((float)Screen.height/UISourceHeight, (float)(Screen.width/UISourceWidth));
			}
            if (RequiresMobileDoubleScale())
            {
                return 0.5f;
            }
            else
            {
                return 1.0f;
            }
        }

        public static float GetMomentumScale()
        {
            return 1.0f;
        }

        /// <summary>
        /// Restricts a value to be within a specified range.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="min">The minimum value. If value is less than min, min will be returned.</param>
        /// <param name="max">The maximum value. If value is greater than max, max will be returned.</param>
        /// <returns></returns>
        public static T Clamp<T>(T value, T min, T max) where T : System.IComparable<T>
        {
            T result = value;
            if (value.CompareTo(max) > 0)
                result = max;
            if (value.CompareTo(min) < 0)
                result = min;
            return result;
        }

        /// <summary>
        /// Creates the diff lists.
        /// </summary>
        /// <param name="newList">New list.</param>
        /// <param name="oldList">Old list.</param>
        /// <param name="addedItems">Added items.</param>
        /// <param name="removedItems">Removed items.</param>
        /// <param name="sharedItems">Shared items.</param>
        public static void CreateDiffLists<T>(List<T> newList, List<T> oldList, out List<T> addedItems, out List<T> removedItems, out List<T> sharedItems)
        {
            List<T> addedCopy = new List<T>();
            List<T> removedCopy = new List<T>();
            List<T> sharedCopy = new List<T>();

            addedCopy.AddRange(newList);
            removedCopy.AddRange(oldList);

            foreach(T itemToRemove in oldList)
            {
                if(addedCopy.Contains(itemToRemove))
                {
                    addedCopy.Remove(itemToRemove);
                }
            }

            foreach(T itemToRemove in newList)
            {
                if(removedCopy.Contains(itemToRemove))
                {
                    removedCopy.Remove(itemToRemove);
                }
            }

            foreach(T itemToCheck in newList)
            {
                if(!addedCopy.Contains(itemToCheck) && !removedCopy.Contains(itemToCheck))
                {
                    sharedCopy.Add(itemToCheck);
                }
            }

            addedItems = addedCopy;
            removedItems = removedCopy;
            sharedItems = sharedCopy;
        }

        //round to same number of sig Figs 
        public static double Round(double val)
        {
            return Math.Round(val, 2);
        }

        /// <summary>
        /// Utility method to round floats >= 0.5 for display purposes.
        /// By default, Unity performs bankers rounding of .5, which is not that
        /// practical for our purposes.
        /// </summary>
        /// <param name="val">The value we want to round.</param>
        /// <returns>A float with the same value, that was rounded by normal rules.</returns>
        public static float RoundFloatNormal(float val)
        {
            return (float)RoundDoubleNormal(val);
        }

        /// <summary>
        /// Utility method to round doubles >= 0.5 for display purposes.
        /// By default, Unity performs bankers rounding of .5, which is not that
        /// practical for our purposes.
        /// </summary>
        /// <param name="val">The value we want to round.</param>
        /// <returns>A double with the same value, that was rounded by normal rules.</returns>
        public static double RoundDoubleNormal(double val)
        {
            return Math.Round(val, MidpointRounding.AwayFromZero);
        }

        public static GameObject InstantiatePrefab(string resourceId)
        {
            return (GameObject)GameObject.Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(resourceId));
        }

        public static GameObject InstantiatePrefab(string resourceId, GameObject parent, bool resetTransform = true)
        {
            GameObject createdGo =  GameObject.Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(resourceId)) as GameObject;
            createdGo.transform.parent = parent.transform;

            if (resetTransform)
            {
                createdGo.transform.localScale = Vector3.one;
                createdGo.transform.localPosition = Vector3.zero;
                createdGo.transform.localRotation = Quaternion.identity;
            }

            return createdGo;
        }

	public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool resetTransform)
        {
            GameObject createdGo =  (GameObject)(GameObject.Instantiate(prefab));

            if (parent != null)
                createdGo.transform.parent = parent.transform;

            if (resetTransform)
            {
                createdGo.transform.localScale = Vector3.one;
                createdGo.transform.localPosition = Vector3.zero;
                createdGo.transform.localRotation = Quaternion.identity;
            }

            return createdGo;
        }

        /// <summary>
        /// Checks if there are errors for the specified list
        /// </summary>
        /// <param name="errors"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static KOTRError HasError(List<KOTRError> errors, string code)
        {
            foreach (KOTRError error in errors)
            {
                if (error.Code.ToString().Equals(code))
                {
                    return error;
                }
            }
            return null;
        }

        public static bool SequenceEqual<T>(List<T> list1, List<T> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            bool isEqual = true;
            int index = 0;

            foreach (T elem in list1)
            {
                if (!EqualityComparer<T>.Default.Equals(list2[index++], elem))
                {
                    isEqual = false;
                    break;
                }
            }

            return isEqual;
        }

        public static void DestroyChildren(GameObject parent)
        {
            Transform[] gameObjectsInChildren = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in gameObjectsInChildren)
            {
                if (child != parent.transform)
                {
                    NGUITools.Destroy(child.gameObject);
                }
            }
        }

        public static void RemoveChildren(GameObject go)
        {
            if (go.transform.childCount == 0)
                return;

            List<GameObject> childrenList = new List<GameObject>(go.transform.childCount);

            foreach (Transform child in go.transform)
            {
                childrenList.Add(child.gameObject);
            }

            foreach (GameObject childGO in childrenList)
            {
                NGUITools.Destroy(childGO);
            }
        }

        /// <summary>
        /// Utility method that will return the audio clip will be returned based on the corresponding 
        /// Digit.Shared.UI.Widget.API.NotificationType
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        public static AudioClip GetNotificationAudioClip(NotificationType notificationType)
        {
            string result = AUDIO_CLIP_NOTIFACTION_GENERIC;
            switch (notificationType)
            {
                case NotificationType.Upgrade:
                    {
                        result = AUDIO_CLIP_NOTIFACTION_DISTRICT_COMPLETE;
                        break;
                    }

                case NotificationType.Battle:
                    {
                        result = AUDIO_CLIP_NOTIFACTION_INCOMING_ATTACK;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            if (result == string.Empty)
            {
                return null;
            }
            else
            {
                return ClientSingleton.Instance.AssetBundleManager.LoadAsset(result, typeof(AudioClip)) as AudioClip;
            }

        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            if (!condition)
                throw new Exception();
        }

        public static void ScaleCrest(UISprite sprite, float initialCrestHeight)
        {
            float oldHeight = sprite.height;
            float multiplier = oldHeight > 0 ? initialCrestHeight / oldHeight : 1;

            // scale crest to original size
            sprite.height = Mathf.RoundToInt(oldHeight * multiplier);
            sprite.width  = Mathf.RoundToInt(sprite.width * multiplier);
        }

        public static string GetAccountId()
        {
            AccountsService accountsService = KotrContext.Instance.Services.GetService(Belvevik.Kotr.Context.KotrContext.ServiceType.ACCOUNTS_SERVICE) as AccountsService;
            if (accountsService != null && accountsService.GetUserAccount() != null)
                return accountsService.GetUserAccount().InstanceAccountId;

            return string.Empty;
        }

        public static float LinearMap(float inVal, float inFrom, float inTo, float outFrom, float outTo)
        {
            float origMap = (inFrom == inTo) ? 0 : (inVal - inFrom) / (inTo - inFrom);
            float mappedVal = outFrom + origMap * (outTo - outFrom);
            mappedVal = (outFrom < outTo) ? Mathf.Clamp(mappedVal, outFrom, outTo) : Mathf.Clamp(mappedVal, outTo, outFrom);

            return mappedVal;
        }

        public static int LinearMap(int inVal, int inFrom, int inTo, int outFrom, int outTo)
        {
            double origMap = (inFrom == inTo) ? 0 : (inVal - inFrom) / (double)(inTo - inFrom);
            int mappedVal = outFrom + (int)Math.Round(origMap * (outTo - outFrom), MidpointRounding.AwayFromZero);
            mappedVal = (outFrom < outTo) ? Mathf.Clamp(mappedVal, outFrom, outTo) : Mathf.Clamp(mappedVal, outTo, outFrom);

            return mappedVal;
        }

        /// <summary>
        /// Replaced escaped formatting characters within the specified string with the newline, return, and tab control characters.
        /// </summary>
        /// <param name="str">The string to process.</param>
        /// <returns>The processed string with escaped formatting characters replaced.</returns>
        public static string ProcessPlatformString(string str)
        {
            string processedStr = str;

            // Declared separately to avoid getting warning from the compiler about comparing a value to a literal.
            char returnChar = '\r';

            char newlineChar = '\n';
            
            char tabChar = '\t';
            
            processedStr = processedStr.Replace(@"\r", returnChar.ToString());
            processedStr = processedStr.Replace(@"\n", newlineChar.ToString());
            processedStr = processedStr.Replace(@"\t", tabChar.ToString());
            
            return processedStr;
        }

        /// <summary>
        /// Rounds the specified number of bytes to the closest KB or MB estimate.  A provided bit of 1024 ~ 1KB and
        /// 1024 * 1024 ~ 1 MB.
        /// </summary>
        /// <param name="bytes">The number of bytes to round.</param>
        /// <returns>The string representation of this value.</returns>
        public static string FormatMemoryUsage(int bytes)
        {
            // Valid fixed prefixes are use to represent 1024 as the magnitude, not 1000.
            if (bytes >= (1024 * 1024))
            {
                return ((float)bytes / 1024 / 1024).ToString("N2") + "M";
            }
            else if (bytes >= 1024)
            {
                return ((float)bytes / 1024).ToString("N1") + "K";
            }
            else
            {
                return bytes.ToString() + "B";
            }
        }

        /// <summary>
        /// Removes special characters from a string.
        /// </summary>
        /// <param name="str">The string from which to remove the special characters.</param>
        /// <returns>A string with the special characters removed.</returns>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (char c in str)
                {
                    if ((c >= '0' && c <= '9') ||
                        (c >= 'A' && c <= 'Z') ||
                        (c >= 'a' && c <= 'z') ||
                        (c == '.' || c == '_'))
                    {
                        sb.Append(c);
                    }
                }
            }
            catch (System.Exception)
            {
                Logger.LogUi(LogLevel.FATAL, "Exception in RemoveSpecialCharacters using string: " + str);
            }
            return sb.ToString();
        }

        public static string CreateEncriptedPass(string input)
        {
            byte[] data = UTF8Encoding.UTF8.GetBytes(input + SelDuMer + ComputeLeSel());
            SHA1CryptoServiceProvider hashTheData = new SHA1CryptoServiceProvider();
            string encryptedPass = (System.BitConverter.ToString(hashTheData.ComputeHash(data))).Replace("-", string.Empty);
            
            return encryptedPass;
        }

        //Meh, implement our own "encryption" of sorts
        private static string ComputeLeSel()
        {
            return 150.ToString() + 9180.ToString();
        }
        
        public static string GetChannelAquisitionPartnerName()
        {
            return "examplestudio";
        }

        /// <summary>
        /// This represents a ChannelAcquisitionPartnerID
        /// </summary>
        /// <returns></returns>
        public static int GetChannelAquisitionPartnerID()
        {
            return 0; 
        }

        public static ClientPlatform GetClientPlatformIDForDigitPlatformAPI()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                {
                    return ClientPlatform.iOS;
                }

                case RuntimePlatform.Android:
                {
                    return ClientPlatform.GooglePlay;
                }
				
            	case RuntimePlatform.WP8Player:
				{	
					return ClientPlatform.WP8;
				}

                case RuntimePlatform.MetroPlayerX86:
                case RuntimePlatform.MetroPlayerX64:
                case RuntimePlatform.MetroPlayerARM:
                {
                    return ClientPlatform.WindowsStoreApp;
                }
                default:
                {
                    return ClientPlatform.DesktopBrowser;
                }
            }
        }

        public static string GetPublishChannelName()
        {
            return Application.platform.ToString();
        }

        /// <summary>
        /// Format a BuffInfo to provide the Applies To &lt;Unit Information&gt; content
        /// </summary>
        /// <param name="buff">The BuffInfo providing the General and/or specific applies to value.</param>
        /// <returns>Text of Applies To value combining the prefix with the General and/or Specific applies value.</returns>
        public static string CraftingBuffAppliesToLocale(BuffInfo buff, bool prefix = true)
        {
            BuffUnitTypes buffUnit = buff.UnitType;
            string localizedKey = string.Empty;
            int refIndex = 0;
            switch (buffUnit)
            {
                case BuffUnitTypes.ALL:
                    {
                        localizedKey = APPLIES_TO_ALL_KEY;
                        break;
                    }
                case BuffUnitTypes.UNIT_TYPE:
                    {
                        localizedKey = APPLIES_TO_TYPE_KEY;
                        refIndex = buff.UnitRefType;
                        break;
                    }
                case BuffUnitTypes.UNIT_ID:
                    {
                        localizedKey = APPLIES_TO_UNIT_KEY;
                        refIndex = buff.UnitRefId;
                        break;
                    }
            }

            if (prefix)
            {
                return string.Format(L10NUtils.Localize(APPLIES_TO_PREFIX), L10NUtils.Localize(string.Format(localizedKey, refIndex)));
            }
            else
            {
                return L10NUtils.Localize(string.Format(localizedKey, refIndex));
            }
        }

        /// <summary>
        /// Convert a BuffInfo to the correct Scenario
        /// </summary>
        /// <param name="buff">The BuffInfo containing the Scenario enum value</param>
        /// <returns>Localized string of the Applies To scenario value</returns>
        public static string CraftingBuffScenarioToLocale(BuffInfo buff, bool prefix = true)
        {
            if (prefix)
            {
                return string.Format(L10NUtils.Localize(SITUATION_PREFIX), L10NUtils.Localize(string.Format(SITUATION_KEY, (int)buff.Situation)));
            }
            else
            {
                return L10NUtils.Localize(string.Format(SITUATION_KEY, (int)buff.Situation));
            }
        }

        /// <summary>
        /// Convert the BuffInfo value to the correctly localized and formatted value as text
        /// </summary>
        /// <param name="buff">The BuffInfo to correctly localize and format </param>
        /// <param name="showValue">If the value is negative, flag determines if the absolute value is shown before the - sign.</param>
        /// <returns></returns>
        public static string CraftingBuffValueToLocale(BuffInfo buff, bool showValue = true)
        {
            string buffType = L10NUtils.Localize(string.Format(BUFF_TYPE, (int)buff.ValueType));
            string decimalIndicator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string percentValue = (buff.Value * 100).ToString("F4", CultureInfo.CurrentCulture);
            int endOfDecimal = percentValue.LastIndexOf(decimalIndicator);

            if (buff.Value < 0 )
            {
                if (showValue)
                {
                    if (endOfDecimal > -1)
                    {
                        return string.Format("{0} {1}%", buffType, percentValue.TrimEnd('0').TrimEnd('.'));
                    }
                    else
                    {
                        return string.Format("{0} {1}%", buffType, percentValue);
                    }
                }
                else
                {
                    return string.Format("{0}-", buffType);
                }
            }
            else
            {
                if (showValue)
                {
                    if (endOfDecimal > -1)
                    {
                        return string.Format("{0} {1}%", buffType, percentValue.TrimEnd('0').TrimEnd('.'));
                    }
                    else
                    {
                        return string.Format("{0} {1}%", buffType, percentValue);
                    }
                }
                else
                {
                    return string.Format("{0}+", buffType);
                }
            }
        }

        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerSecond;

        }

        public static DateTime UnixTimestampToDateTime(long timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(timestamp);

        }

        public static bool UseAsyncJsonParsing()
        {
            return true;
        }
    }
}
