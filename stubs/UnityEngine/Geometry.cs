// Stand-in for Unity's engine (stubs/UnityEngine): rectangle, box and ray values.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public Vector2 position => new Vector2(x, y);
		public Vector2 size => new Vector2(width, height);

		public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Bounds
	{
		private Vector3 extentsValue;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extentsValue = size * 0.5f;
		}

		public Vector3 center { get; set; }
		public Vector3 size { get => extentsValue * 2f; set => extentsValue = value * 0.5f; }
		public Vector3 extents => extentsValue;
		public Vector3 min => center - extentsValue;
		public Vector3 max => center + extentsValue;

		public void Expand(float amount)
		{
			float h = amount * 0.5f;
			extentsValue += new Vector3(h, h, h);
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
			hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
			extentsValue = (hi - lo) * 0.5f;
			center = lo + extentsValue;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			// Strict comparisons mean boxes that only touch don't intersect here; Unity counts
			// touching faces as intersecting.
			return lo.x < ohi.x && olo.x < hi.x && lo.y < ohi.y && olo.y < hi.y && lo.z < ohi.z && olo.z < hi.z;
		}

		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			float near = 0f, far = float.PositiveInfinity;
			if (Slab(o.x, d.x, lo.x, hi.x, ref near, ref far) && Slab(o.y, d.y, lo.y, hi.y, ref near, ref far) && Slab(o.z, d.z, lo.z, hi.z, ref near, ref far))
			{
				distance = near;
				return true;
			}
			distance = 0f;
			return false;
		}

		// Narrows [near, far] to where the ray is between lo and hi on one axis; false when it is empty.
		private static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
		{
			if (d == 0f)
			{
				return o >= lo && o <= hi;
			}
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	public struct Ray
	{
		private Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			directionValue = direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get => directionValue; set => directionValue = value.normalized; }

		public Vector3 GetPoint(float distance) => origin + directionValue * distance;
	}
}
