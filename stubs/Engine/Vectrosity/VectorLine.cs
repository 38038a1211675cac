// Stand-in for Vectrosity's VectorLine (not the real library): keeps its points (and fills them for circles and splines), colours and draw range; draws nothing.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		/// <summary>The line's points.</summary>
		public Vector3[] points3;
		/// <summary>The object that holds the line in the scene.</summary>
		public GameObject vectorObject;
		public Material material;
		public float lineWidth;
		/// <summary>The kind of line (Vectrosity's LineType; the enum ships with the project's own code).</summary>
		public System.Enum lineType;
		/// <summary>How segments are joined (Vectrosity's Joins).</summary>
		public System.Enum joins;
		public float maxWeldDistance = 2f;
		/// <summary>The first and last segment drawn.</summary>
		public int drawStart = 0;
		public int drawEnd = 0;
		public float textureScale = 1f;
		/// <summary>One colour per segment.</summary>
		public Color[] colors;

		public VectorLine(string name, Vector3[] points, Material material, float width, System.Enum lineType = null)
		{
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			vectorObject = new GameObject(name);
			drawEnd = GetSegmentNumber();
			colors = new Color[Mathf.Max(GetSegmentNumber(), 0)];
			for (int i = 0; i < colors.Length; ++i) colors[i] = Color.white;
		}

		public bool active
		{
			get { return vectorObject != null && vectorObject.activeSelf; }
			set { if (vectorObject != null) vectorObject.SetActive(value); }
		}

		public int layer
		{
			get { return vectorObject != null ? vectorObject.layer : 0; }
			set { if (vectorObject != null) vectorObject.layer = value; }
		}

		/// <summary>Sets the camera lines are drawn for: nothing is drawn here.</summary>
		static public void SetCamera(Camera camera)
		{
		}

		/// <summary>The number of segments: one fewer than the points for a continuous line.</summary>
		public int GetSegmentNumber()
		{
			return points3 == null ? 0 : Mathf.Max(points3.Length - 1, 0);
		}

		public void SetColor(Color color)
		{
			for (int i = 0; i < colors.Length; ++i) colors[i] = color;
		}

		/// <summary>Sets one colour per segment (blended between segments when drawn).</summary>
		public void SetColorsSmooth(Color[] lineColors)
		{
			int n = Mathf.Min(lineColors.Length, colors.Length);
			for (int i = 0; i < n; ++i) colors[i] = lineColors[i];
		}

		public void SetTextureScale(float scale)
		{
			textureScale = scale;
		}

		/// <summary>Adds normals to the line's mesh: there is no mesh here.</summary>
		public void AddNormals()
		{
		}

		/// <summary>Draws the line in 3D space: nothing is drawn here.</summary>
		public void Draw3D()
		{
		}

		/// <summary>Fills the points with a closed circle around origin (in the XY plane).</summary>
		public void MakeCircle(Vector3 origin, float radius)
		{
			int n = points3.Length;
			if (n < 2) return;
			for (int i = 0; i < n; ++i)
			{
				float angle = (2f * Mathf.PI * i) / (n - 1);
				points3[i] = new Vector3(origin.x + Mathf.Cos(angle) * radius, origin.y + Mathf.Sin(angle) * radius, origin.z);
			}
		}

		/// <summary>Fills the points with a Catmull-Rom spline through the control points.</summary>
		public void MakeSpline(Vector3[] splinePoints)
		{
			int n = points3.Length;
			int m = splinePoints.Length;
			if (n == 0 || m == 0) return;
			if (m == 1 || n == 1)
			{
				for (int i = 0; i < n; ++i) points3[i] = splinePoints[0];
				return;
			}
			int sections = m - 1;
			for (int i = 0; i < n; ++i)
			{
				float t = (n == 1) ? 0f : (float)i / (n - 1) * sections;
				int s = Mathf.Min(Mathf.FloorToInt(t), sections - 1);
				float u = t - s;
				Vector3 p0 = splinePoints[Mathf.Max(s - 1, 0)];
				Vector3 p1 = splinePoints[s];
				Vector3 p2 = splinePoints[s + 1];
				Vector3 p3 = splinePoints[Mathf.Min(s + 2, m - 1)];
				float u2 = u * u, u3 = u2 * u;
				points3[i] = 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
			}
		}

		/// <summary>The point at this fraction (0-1) of the line's length.</summary>
		public Vector3 GetPoint3D01(float distance)
		{
			int segment;
			float along;
			Locate(distance, out segment, out along);
			if (segment < 0) return points3 != null && points3.Length > 0 ? points3[0] : Vector3.zero;
			return Vector3.Lerp(points3[segment], points3[segment + 1], along);
		}

		/// <summary>The segment that holds the point at this fraction (0-1) of the line's length.</summary>
		public int GetSegmentIndexNearest01(float distance)
		{
			int segment;
			float along;
			Locate(distance, out segment, out along);
			return Mathf.Max(segment, 0);
		}

		/// <summary>Finds the segment and the share of it at fraction t of the length; segment -1 for no segments.</summary>
		void Locate(float t, out int segment, out float along)
		{
			segment = -1;
			along = 0f;
			int count = GetSegmentNumber();
			if (count == 0) return;
			float total = 0f;
			for (int i = 0; i < count; ++i) total += Vector3.Distance(points3[i], points3[i + 1]);
			float target = Mathf.Clamp01(t) * total;
			float walked = 0f;
			for (int i = 0; i < count; ++i)
			{
				float len = Vector3.Distance(points3[i], points3[i + 1]);
				if (walked + len >= target || i == count - 1)
				{
					segment = i;
					along = len > 0f ? Mathf.Clamp01((target - walked) / len) : 0f;
					return;
				}
				walked += len;
			}
		}

		/// <summary>Destroys the line's object and clears the reference.</summary>
		static public void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			if (line.vectorObject != null) Object.Destroy(line.vectorObject);
			line.vectorObject = null;
			line = null;
		}

		/// <summary>Destroys the line and another object with it.</summary>
		static public void Destroy(ref VectorLine line, GameObject go)
		{
			Destroy(ref line);
			if (go != null) Object.Destroy(go);
		}
	}
}
