/*
 * Ripples vertices along their normals with a sine of time plus distance from the origin, so the
 * surface animates each frame.
 */
using UnityEngine;

public class PolyMorpherNoise : PolyMorpherModifier
{
	public float m_amplitude = 0.01f;	
	public float m_period = 10;
	public float m_random = 100;

	public override void ComputeConst (PolyMorpherBase t)
	{
		// Clamp(x, 0, x) turns a negative amplitude into 0. The base bounds and endpoint update is
		// not called here.
		m_amplitude = Mathf.Clamp(m_amplitude,0,m_amplitude);
	}
	public override void Apply (ref Vector3 v, ref Vector3 n, Transform t)
	{
		base.Apply(ref v, ref n, t);
		
		v = v + n * m_amplitude * m_weight * Mathf.Sin(Time.time * m_period + v.magnitude * m_random);
	}
}
