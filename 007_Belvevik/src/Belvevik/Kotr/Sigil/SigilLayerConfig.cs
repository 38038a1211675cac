/*
 * Plain data for one sigil layer: target rect, offset, sprite and colour.
 */
using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
	public class SigilLayerConfig
	{
		public Vector4 TargetUVRect;
		public Vector2 Offset;
		public string SpriteName;
		public Vector4 Color;

		public SigilLayerConfig(){

		}

	}
}
