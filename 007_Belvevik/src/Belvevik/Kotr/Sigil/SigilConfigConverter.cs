/*
 * Converts between SigilConfig objects and their '#'-separated text form, where each layer is four
 * '|' chunks of ','-separated values. SigilConfig2String writes the version and then seven layers,
 * each followed by '#'. StringToSigilConfig reverses this by splitting on '#', indexing the parts
 * through LayerType, and handing each part to StringToSigilLayerConfig.
 */
using System.Globalization;
using System.Text;

namespace Belvevik.Kotr.Sigil
{

	public static class SigilConfigConverter
	{

		const char LayerDelimiter = '#';
		const char ChunkDelimiter = '|';
		const char VectorDelimiter = ',';

		/// <summary>
		/// Numbers use the invariant culture's format, so the decimal separator is never a comma.
		/// </summary>
		public static string LayerConfig2String (SigilLayerConfig config)
		{
			
			// Produces "x,y,z,w|ox,oy|sprite|r,g,b,a", for example
			// "0.35,0.35,0.65,0.65|0,0|none|1,1,1,1". A null config throws here.
			string request = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}{4}", config.TargetUVRect.x, config.TargetUVRect.y, config.TargetUVRect.z, config.TargetUVRect.w, ChunkDelimiter);
			request += string.Format(CultureInfo.InvariantCulture, "{0},{1}{2}", config.Offset.x, config.Offset.y, ChunkDelimiter);
			request += config.SpriteName + ChunkDelimiter;
			request += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", config.Color.x, config.Color.y, config.Color.z, config.Color.w);
			return request;
		
		}

		/// <summary>
		/// Every layer, Material included, must be non-null. The output always ends with '#'.
		/// </summary>
		public static string SigilConfig2String(SigilConfig cfg)
		{
			StringBuilder request = new StringBuilder();
			request.Append (cfg.version + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Shape) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Pattern1) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Pattern2) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Icon1) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Icon2) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Icon3) + LayerDelimiter);
			request.Append (LayerConfig2String (cfg.Material) + LayerDelimiter);
            
            return request.ToString();
		}

        /// <summary>
        /// The trailing '#' yields an extra empty element after the last layer, and that element is
        /// not read. A string with fewer parts than the indices used throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static SigilConfig StringToSigilConfig(string data)
        {
            SigilConfig result = new SigilConfig();
            result.ConfigAsString = data;

            string[] layers = data.Split(LayerDelimiter);

            result.version = layers[(int)LayerType.Version]; //contains version
            result.Shape = StringToSigilLayerConfig(layers[(int)LayerType.Shape]);
            result.Pattern1 = StringToSigilLayerConfig(layers[(int)LayerType.Pattern1]);
            result.Pattern2 = StringToSigilLayerConfig(layers[(int)LayerType.Pattern2]);
            result.Icon1 = StringToSigilLayerConfig(layers[(int)LayerType.Icon1]);
            result.Icon2 = StringToSigilLayerConfig(layers[(int)LayerType.Icon2]);
            result.Icon3 = StringToSigilLayerConfig(layers[(int)LayerType.Icon3]);
            result.Material = StringToSigilLayerConfig(layers[(int)LayerType.Material]);

            return result;

        }

        /// <summary>
        /// Parsing uses the invariant culture, and a missing or malformed chunk throws.
        /// </summary>
        public static SigilLayerConfig StringToSigilLayerConfig(string data)
        {
            SigilLayerConfig result = new SigilLayerConfig();

            // Chunk order is fixed: 0 is the target UV rect, 1 is the offset, 2 is the sprite name
            // and 3 is the colour.
            string[] layers = data.Split(ChunkDelimiter);

            string[] uvProp = layers[0].Split(VectorDelimiter);
            // UV and offset values are parsed as double and then narrowed to float, while colour
            // values are parsed directly as float.
            result.TargetUVRect = new UnityEngine.Vector4((float)(double.Parse(uvProp[0], CultureInfo.InvariantCulture)),
                        (float)(double.Parse(uvProp[1], CultureInfo.InvariantCulture)),
                        (float)(double.Parse(uvProp[2], CultureInfo.InvariantCulture)),
                        (float)(double.Parse(uvProp[3], CultureInfo.InvariantCulture)));

            string[] texOffsChunks = layers[1].Split(VectorDelimiter);
            result.Offset = new UnityEngine.Vector2((float)(double.Parse(texOffsChunks[0], CultureInfo.InvariantCulture)), (float)(double.Parse(texOffsChunks[1], CultureInfo.InvariantCulture)));

            result.SpriteName = layers[2];

            string[] textureCol = layers[3].Split(VectorDelimiter);

            result.Color = new UnityEngine.Vector4(float.Parse(textureCol[0], CultureInfo.InvariantCulture), float.Parse(textureCol[1], CultureInfo.InvariantCulture), float.Parse(textureCol[2], CultureInfo.InvariantCulture), float.Parse(textureCol[3], CultureInfo.InvariantCulture));
          
            return result;
        }

	}
}
