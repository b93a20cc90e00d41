/*
 * Blends vertices toward a sphere of m_radius around m_centerPoint, and normals toward the radial
 * direction, by weight.
 */
using UnityEngine;

public class PolyMorpherSpherify : PolyMorpherModifier
{
	public Vector3 m_centerPoint = Vector3.zero;
	public float m_radius = 1;
	public bool m_localMorph = true;
	
	public override void Apply (ref Vector3 v, ref Vector3 n, Transform t)
	{
		base.Apply(ref v, ref n, t);
		
		v = Scale(t,v);
		
		Vector3 tmp = v - m_centerPoint;
		// In local mode only vertices already inside the sphere move. Otherwise every vertex does.
		if(tmp.magnitude < m_radius || !m_localMorph)
		{
			Vector3 b = tmp.normalized * m_radius + m_centerPoint;
			v = v * (1-m_weight) + b * m_weight;
			n = n * (1-m_weight) + ((b-m_centerPoint).normalized) * m_weight;
		}
		
		v = UnScale(t,v);
	}
}
