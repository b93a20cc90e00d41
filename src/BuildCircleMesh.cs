/*
 * Builds its MeshFilter's mesh as a flat ring arc from startAngle to endAngle (degrees, clockwise
 * from the top), rebuilt whenever either angle changes.
 */
using UnityEngine;

public class BuildCircleMesh : MonoBehaviour
{
	public float startAngle;
	public float endAngle = 360f;
	public float Radius = 1f;
	public float InnerRadius = 0.8f;
	public float DegreesPerSegment = 10f;

	/// <summary>
	/// Both start at -1, so the default angles of 0 and 360 differ from them and the first Update
	/// builds the mesh.
	/// </summary>
	float builtStart = -1f;
	float builtEnd = -1f;

	void Update()
	{
		if (startAngle != builtStart || endAngle != builtEnd)
		{
			Build();
		}
	}

	void Build()
	{
		builtStart = startAngle;
		builtEnd = endAngle;
		// Segments round up, so a 95-degree arc at 10 degrees per segment gets 10 segments of 9.5
		// degrees each; an arc with endAngle below startAngle gives 0 segments, which means two
		// vertices and no triangles.
		int segments = Mathf.Max(0, Mathf.CeilToInt((endAngle - startAngle) / DegreesPerSegment));
		Vector3[] vertices = new Vector3[(segments + 1) * 2];
		int[] triangles = new int[segments * 6];
		for (int i = 0; i <= segments; i++)
		{
			float angle = Mathf.Lerp(startAngle, endAngle, segments == 0 ? 0 : (float)i / segments) * Mathf.Deg2Rad;
			Vector3 direction = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
			vertices[i * 2] = direction * InnerRadius;
			vertices[i * 2 + 1] = direction * Radius;
			if (i < segments)
			{
				int t = i * 6, v = i * 2;
				// Each segment is the quad between the inner and outer vertices v, v+1 and v+2,
				// v+3, split into two triangles.
				triangles[t] = v; triangles[t + 1] = v + 1; triangles[t + 2] = v + 3;
				triangles[t + 3] = v; triangles[t + 4] = v + 3; triangles[t + 5] = v + 2;
			}
		}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
