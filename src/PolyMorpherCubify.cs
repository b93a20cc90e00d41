/*
 * Pulls vertices toward the surface of a cube of half-side m_side centred on m_centerPoint.
 * Positions and normals are blended by weight.
 */
using UnityEngine;

public class PolyMorpherCubify : PolyMorpherModifier
{
	public Vector3 m_centerPoint = Vector3.zero;
	public float m_side = 1;
	public bool m_localMorph = true;

	public override void Apply (ref Vector3 v, ref Vector3 n, Transform t)
	{
		base.Apply(ref v, ref n, t);
		
		v = Scale(t,v);
		
		float diag = Mathf.Sqrt(3);
		Vector3 tmp = v - m_centerPoint;
		// In local mode, only vertices within the cube's corner distance (m_side·√3) are moved.
		if(tmp.magnitude < m_side * diag || !m_localMorph)
		{
			// The vertex is pushed out to the corner-distance sphere, then clamped per axis onto
			// the cube. Example: with side 1 and direction (1,0,0), the point (1.732,0,0) clamps
			// to (1,0,0).
			Vector3 b = tmp.normalized * m_side * diag + m_centerPoint;
			b.x = Mathf.Clamp(b.x-m_centerPoint.x, -m_side, m_side)+m_centerPoint.x;
			b.y = Mathf.Clamp(b.y-m_centerPoint.y, -m_side, m_side)+m_centerPoint.y;
			b.z = Mathf.Clamp(b.z-m_centerPoint.z, -m_side, m_side)+m_centerPoint.z;
			v = v * (1-m_weight) + b * m_weight;
			n = n * (1-m_weight) + ((b-m_centerPoint).normalized) * m_weight;
		}
		
		v = UnScale(t,v);
	}
}
