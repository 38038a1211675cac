// Stand-in for NGUI's NGUIMath (not the real library): rectangle conversions, widget bounds and spring interpolation.
using UnityEngine;

static public class NGUIMath
{
	/// <summary>The fractional part of val (always 0 to 1).</summary>
	static public float Wrap01(float val)
	{
		return val - Mathf.FloorToInt(val);
	}

	/// <summary>A pixel rectangle (y down from the top) as texture coordinates (0-1, y up from the bottom).</summary>
	static public Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		Rect final = rect;
		if (width != 0 && height != 0)
		{
			final.xMin = rect.xMin / width;
			final.xMax = rect.xMax / width;
			final.yMin = 1f - rect.yMax / height;
			final.yMax = 1f - rect.yMin / height;
		}
		return final;
	}

	/// <summary>Texture coordinates (0-1, y up) as a pixel rectangle (y down from the top), rounded when asked.</summary>
	static public Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		Rect final = rect;
		float xMin = rect.xMin * width, xMax = rect.xMax * width;
		float yMin = (1f - rect.yMax) * height, yMax = (1f - rect.yMin) * height;
		if (round)
		{
			xMin = Mathf.RoundToInt(xMin); xMax = Mathf.RoundToInt(xMax);
			yMin = Mathf.RoundToInt(yMin); yMax = Mathf.RoundToInt(yMax);
		}
		final.xMin = xMin;
		final.xMax = xMax;
		final.yMin = yMin;
		final.yMax = yMax;
		return final;
	}

	/// <summary>A clip range (centre x, y; size z, w), moved by offset's x and y, as its edges: (left, top, right, bottom).</summary>
	static public Vector4 CreateRectFromCenterWidthHeight(Vector4 offset, Vector4 centerWidthHeight)
	{
		float cx = centerWidthHeight.x + offset.x;
		float cy = centerWidthHeight.y + offset.y;
		float hw = centerWidthHeight.z * 0.5f;
		float hh = centerWidthHeight.w * 0.5f;
		return new Vector4(cx - hw, cy + hh, cx + hw, cy - hh);
	}

	/// <summary>Moves from toward to as a spring of this strength does over deltaTime (one step per millisecond, at most a second).</summary>
	static public float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	static internal Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	/// <summary>The share of the distance a spring covers: each millisecond takes 0.001*strength of what is left.</summary>
	static float SpringFactor(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}

	/// <summary>The world-space box around every widget under t (t included).</summary>
	static public Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		return CalculateBounds(t, null);
	}

	/// <summary>The box around every widget under t (t included), in t's own space.</summary>
	static public Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		return CalculateBounds(t, t);
	}

	static Bounds CalculateBounds(Transform t, Transform space)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(space != null ? Vector3.zero : t.position, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			Vector3[] corners = w.localCorners;
			for (int c = 0; c < corners.Length; ++c)
			{
				Vector3 v = w.transform.TransformPoint(corners[c]);
				if (space != null) v = space.InverseTransformPoint(v);
				vMin = Vector3.Min(v, vMin);
				vMax = Vector3.Max(v, vMax);
			}
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
