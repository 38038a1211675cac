/*
 * Builds a key-to-volume dictionary from JSON shaped like the sample below. Each array entry is a
 * one-field object: its field name becomes the key and its number becomes the volume. The "*" key
 * is stored like any other key.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Services
{
/*{
     "volumes": [
        {"click_lever":0.4},
        {"*":0.7}
      ]
   }*/
	
	public class VolumeOverridesManager
	{
		protected Dictionary<string, float> _volumes;
		public VolumeOverridesManager (Dictionary<string, float> volumes)
		{
			_volumes = volumes;
		}
		
		public Dictionary<string, float>Volumes{get{return _volumes;}}
		
		public static VolumeOverridesManager FromJson(JsonNode json) 
		{ 
			JsonNode volOverridesJson = json.GetField("volumes");
			Shared.Utility.Utilities.Assert(volOverridesJson.type == JsonNode.Type.ARRAY);
			Dictionary<string, float> volumes = new Dictionary<string, float>();
			for(int i = 0; i < volOverridesJson.list.Count; i++)
			{
				JsonNode data = volOverridesJson[i];	
				string key = (string)data.keys[0];
				// Only the first field of each entry is read. A key that appears twice makes
				// Dictionary.Add throw ArgumentException.
				volumes.Add(key, (float)data.GetField(key).n);
			}
			return new VolumeOverridesManager(volumes);
		}
	}
}
