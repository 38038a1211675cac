/*
 * Holds one sigil as seven layer configs, a version tag and the string it was parsed from. It also
 * builds ready-made config strings in the layout SigilConfigConverter reads and writes. That
 * layout is the version followed by seven layers, each ended by '#', with each layer written as
 * "uvRect|offset|sprite|colour".
 */
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;

namespace Belvevik.Kotr.Sigil
{
    public class SigilConfig
    {
    	public SigilLayerConfig Shape;
    	public SigilLayerConfig Pattern1;
    	public SigilLayerConfig Pattern2;
    	public SigilLayerConfig Icon1;
    	public SigilLayerConfig Icon2;
    	public SigilLayerConfig Icon3;
    	/// <summary>
    	/// This layer is optional at render time; SigilAtlasRenderer skips its material when the
    	/// field is null.
    	/// </summary>
    	public SigilLayerConfig Material;

    	public string version = "1";

    	/// <summary>
    	/// Filled by SigilConfigConverter.StringToSigilConfig with the raw input.
    	/// </summary>
    	public string ConfigAsString = string.Empty;

        /// <summary>
        /// Added to a slot index to mark a big atlas cell; SigilAtlasRenderer subtracts it again.
        /// </summary>
        public static int LargeSlotOffset = 5000;

        //Default sigil : based on kingdom name + colours stuff

        private static List<Color> _defaultSigilBGColour = new List<Color>();
        /// <summary>
        /// Used as the exclusive upper bound for the shape sprite number, so numbers 1 to 15 can be
        /// drawn.
        /// </summary>
        private static int _sigilDefaultBGColoursCount = 16;
        /// <summary>
        /// Used as the exclusive upper bound for the icon sprite number, so numbers 1 to 43 can be
        /// drawn.
        /// </summary>
        private static int _defaultSigilIconMaxIdx = 44;

        /// <summary>
        /// The six background colours are filled lazily on the first call, and the first two are
        /// identical. Seeding Unity's global Random with the name's hash makes the three draws
        /// repeat for the same hash. The draws are a colour index from 0 to 5, a shape number from
        /// 1 to 15 formatted as two digits (7 gives "f_007"), and an icon number from 1 to 43
        /// ("i_0" plus "12" gives "i_012"). Colour components use the invariant culture so the
        /// parser can read them back.
        /// </summary>
        public static string GenerateDefaultSigil(string kingdomName)
        {

            if (_defaultSigilBGColour.Count == 0)
            {
                _defaultSigilBGColour.Add(new Color(125 / 255f, 125 / 255f, 125 / 255f));
                _defaultSigilBGColour.Add(new Color(125 / 255f, 125 / 255f, 125 / 255f));
                _defaultSigilBGColour.Add(new Color(146 / 255f, 168 / 255f, 208 / 255f));
                _defaultSigilBGColour.Add(new Color(142 / 255f, 188 / 255f, 115 / 255f));
                _defaultSigilBGColour.Add(new Color(247 / 255f, 228 / 255f, 153 / 255f));
                _defaultSigilBGColour.Add(new Color(244 / 255f, 176 / 255f, 117 / 255f));
            }

              Random.seed = kingdomName.GetHashCode();
              int randomBg = Random.Range(0, _defaultSigilBGColour.Count);
              Color testBgClr = _defaultSigilBGColour[randomBg];
              
                  return "1#0,0,1,1|0,0|f_0"
                  + Random.Range(1, _sigilDefaultBGColoursCount).ToString("00")
                  + "|" + testBgClr.r.ToString(CultureInfo.InvariantCulture) + "," + testBgClr.g.ToString(CultureInfo.InvariantCulture) + "," + testBgClr.b.ToString(CultureInfo.InvariantCulture) + ",1"
                  + "#0,0,1,1|0,0|none|0.145098,0.145098,0.145098,1#0,0,1,1|0,0|none|0.007843138,0.09019608,0.2352941,1"
                  + "#0.35,0.35,0.65,0.65|0,0|i_0" + Random.Range(1, _defaultSigilIconMaxIdx).ToString("00") +
                  "|0.1450980,0.1450980,0.1450980,1#0.35,0.35,0.65,0.65|0,0|none|0.4901961,0.4901961,0.4901961,1"
                  + "#0.35,0.35,0.65,0.65|0,0|none|0.8431373,0.4156863,0.03921569,1#-0.003653008,-0.002079609,1.003653,1.00208" +
                  "|0,0|o_001|0.4901961,0.3568628,0.05882353,1#"; 
        }

        /// <summary>
        /// Uses the same layout with every icon layer set to "none" and a black shape. Black's
        /// components are 0, so they format without a decimal separator.
        /// </summary>
        public static string GenerateDummySigil()
        {
            return "1#0,0,1,1|0,0|f_001|" + Color.black.r + "," + Color.black.g + "," + Color.black.b + ",1"
                + "#0,0,1,1|0,0|none|0.145098,0.145098,0.145098,1#0,0,1,1|0,0|none|0.007843138,0.09019608,0.2352941,1"
                + "#0.35,0.35,0.65,0.65|0,0|none|0.1450980,0.1450980,0.1450980,1#0.35,0.35,0.65,0.65|0,0|none|0.4901961,0.4901961,0.4901961,1"
                + "#0.35,0.35,0.65,0.65|0,0|none|0.8431373,0.4156863,0.03921569,1#-0.003653008,-0.002079609,1.003653,1.00208" +
                "|0,0|o_001|0.4901961,0.3568628,0.05882353,1#";
        }

        /// <summary>
        /// Like the dummy sigil, but with a white shape and a shape offset of 500,0.
        /// </summary>
        public static string GenerateEmptySigil() {
            return "1#0,0,1,1|500,0|f_001|" + Color.white.r + "," + Color.white.g + "," + Color.white.b + ",1"
                + "#0,0,1,1|0,0|none|0.145098,0.145098,0.145098,1#0,0,1,1|0,0|none|0.007843138,0.09019608,0.2352941,1"
                + "#0.35,0.35,0.65,0.65|0,0|none|0.1450980,0.1450980,0.1450980,1#0.35,0.35,0.65,0.65|0,0|none|0.4901961,0.4901961,0.4901961,1"
                + "#0.35,0.35,0.65,0.65|0,0|none|0.8431373,0.4156863,0.03921569,1#-0.003653008,-0.002079609,1.003653,1.00208" +
                "|0,0|o_001|0.4901961,0.3568628,0.05882353,1#";
        }

    }

}
