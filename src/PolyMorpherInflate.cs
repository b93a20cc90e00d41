/*
 * Pushes each vertex along its normal by amplitude times weight.
 */
using UnityEngine;

public class PolyMorpherInflate : PolyMorpherModifier
{
	public float m_amplitude = 0.01f;	
	public override void Apply (ref Vector3 v, ref Vector3 n, Transform t)
	{
		base.Apply(ref v, ref n, t);
		
		v = v + n * m_amplitude * m_weight;
	}
}
