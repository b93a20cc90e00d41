// Stand-in of the Unity engine (4.x API): textures, materials, meshes, renderers and cameras. Not the
// engine itself: nothing is drawn, the values are kept so a host can read what would be shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// Pixels run row by row from the bottom left corner.
	public sealed class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
		}

		// Uploads to the graphics card in Unity; the pixels set are already readable here.
		public void Apply() { }
	}

	public sealed class Material : Object
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

		internal Material() { }
		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.offsets = new Dictionary<string, Vector2>(offsets);
			copy.scales = new Dictionary<string, Vector2>(scales);
			return copy;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
		}
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}
	}

	// Arrays are copied in and out, as in Unity. Assigning triangles recalculates the bounds.
	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		int[] tris = new int[0];

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				tris = (int[])value.Clone();
				RecalculateBounds();
			}
		}
		public Bounds bounds { get; private set; }

		public void Clear()
		{
			verts = new Vector3[0];
			norms = new Vector3[0];
			tris = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the normalized sum of the face normals of the triangles that use it
		// (clockwise triangles face the viewer, as in Unity).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]).normalized;
				for (int k = 0; k < 3; k++) n[tris[i + k]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i].Normalize();
			norms = n;
		}

		internal override Object CloneAsset()
		{
			Mesh copy = (Mesh)base.CloneAsset();
			copy.verts = vertices;
			copy.norms = normals;
			copy.tris = triangles;
			return copy;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Unity hands back an instance copy of the shared mesh here; the stand-in keeps one mesh, and
		// makes a new one when there is none, as Unity does.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool owned;

		// As in Unity, the first read gives this renderer its own copy of the material.
		public Material material
		{
			get
			{
				if (!owned) shared = shared == null ? new Material() : (Material)shared.CloneAsset();
				owned = true;
				return shared;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public sealed class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public sealed class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Runtime.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled) return c;
				return null;
			}
		}
	}

	// Only the editor calls OnDrawGizmos: nothing is drawn.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
