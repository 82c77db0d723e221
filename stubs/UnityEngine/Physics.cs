// Stand-in for the Unity engine's colliders, meshes and ray casts: boxes and triangle meshes in
// each object's world transform, the nearest enabled collider of an active object first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		// Distance along the ray to this collider, or NaN when it misses.
		internal virtual float Hit(Ray ray)
		{
			return float.NaN;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override float Hit(Ray ray)
		{
			Vector3 scale = transform.lossyScale;
			if (scale.x == 0 || scale.y == 0 || scale.z == 0)
			{
				return float.NaN;
			}
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformDirection(ray.direction);
			float near = 0, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (Math.Abs(os[i]) > half[i])
					{
						return float.NaN;
					}
					continue;
				}
				float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray that starts inside the box gives a hit at distance 0, whereas Unity's ray
			// casts do not detect a collider that contains the ray's origin.
			return near <= far ? near : float.NaN;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh mesh;

		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }

		internal override float Hit(Ray ray)
		{
			float best = float.NaN;
			if (mesh == null || mesh.tris == null)
			{
				return best;
			}
			for (int i = 0; i + 2 < mesh.tris.Length; i += 3)
			{
				float t = Triangle(ray, transform.TransformPoint(mesh.verts[mesh.tris[i]]), transform.TransformPoint(mesh.verts[mesh.tris[i + 1]]), transform.TransformPoint(mesh.verts[mesh.tris[i + 2]]));
				if (!float.IsNaN(t) && !(t >= best))
				{
					best = t;
				}
			}
			return best;
		}

		static float Triangle(Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a;
			Vector3 p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-12f)
			{
				return float.NaN;
			}
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) / det;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(ray.direction, q) / det;
			float t = Vector3.Dot(e2, q) / det;
			// Triangles are hit from either side here, while Unity's mesh colliders are by default
			// not hit on their back faces.
			return u < 0 || v < 0 || u + v > 1 || t < 0 ? float.NaN : t;
		}
	}

	public class Mesh : Object
	{
		internal Vector3[] verts = new Vector3[0];
		internal int[] tris;

		public Vector3[] vertices { get { return verts; } set { verts = value; } }
		public int[] triangles { set { tris = value; } }
		public Color32[] colors32 { get; set; }
		public int vertexCount { get { return verts.Length; } }

		public void Clear()
		{
			verts = new Vector3[0];
			tris = null;
		}

		/// <summary>
		/// Empty in this stub, where Unity computes normals from the triangles; RecalculateBounds
		/// below is empty likewise.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		Mesh own;

		public Mesh mesh { get { return own ?? (own = new Mesh()); } }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MeshRenderer : Renderer
	{
		// A ring mesh prints its radius band and its colour.
		internal override string Describe()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null || filter.mesh.vertexCount == 0)
			{
				return null;
			}
			float inner = float.MaxValue, outer = 0;
			foreach (Vector3 v in filter.mesh.vertices)
			{
				float r = Mathf.Sqrt(v.x * v.x + v.y * v.y);
				inner = Math.Min(inner, r);
				outer = Math.Max(outer, r);
			}
			string text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "ring {0:F2}-{1:F2}, {2} slots", inner, outer, filter.mesh.vertexCount / 2 - 1);
			Color32[] colours = filter.mesh.colors32;
			return colours != null && colours.Length > 0 && (Color)colours[0] != Color.white ? text + " " + (Color)colours[0] : text;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float length = Mathf.Sqrt(Vector3.Dot(direction, direction));
			this.direction = direction * (1 / length);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			return Raycast(ray, out hit, float.PositiveInfinity, ~(1 << 2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject go in Host.SceneObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is Collider col && col.enabled && !col.destroyed)
					{
						float t = col.Hit(ray);
						if (t <= distance && t < best)
						{
							best = t;
							hit = new RaycastHit { collider = col, distance = t };
						}
					}
				}
			}
			return hit.collider != null;
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			int layer;
			return Host.Layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
