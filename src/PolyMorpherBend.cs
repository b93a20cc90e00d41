/*
 * Bends vertices along the segment from m_startPoint to m_endPoint onto an arc. ComputeConst first
 * refreshes the endpoints through the base class and derives the arc radius. It must run before
 * Apply, as GetMorph does per modifier. Apply works on a vertex scaled by localScale, projects it
 * onto the segment, places it on the arc, and unscales it.
 */
using System;
using UnityEngine;

public class PolyMorpherBend : PolyMorpherModifier
{
	public float m_directionAngle = 0;
	private float radius;
	public float m_force = 1;
	public float m_radius = 1;
	
	public override void ComputeConst(PolyMorpherBase pmrf)
	{
		base.ComputeConst(pmrf);
		switch(m_axis)
		{
			case eAxis.X:
			// Example: force 2, weight 0.5, m_radius 1, bounds size.y 4 gives 1/1 + 1·1·0.5·4 = 3.
			// The Y and Z cases use size.x, and CUSTOM keeps the previous radius.
			radius = 1/(m_force * m_weight) + Mathf.Sign(m_force) * m_radius * m_weight * pmrf.m_mesh.bounds.size.y;
			break;
			case eAxis.Y:
			radius = 1/(m_force * m_weight) + Mathf.Sign(m_force) * m_radius * m_weight * pmrf.m_mesh.bounds.size.x;
			break;
			case eAxis.Z:
			radius = 1/(m_force * m_weight) + Mathf.Sign(m_force) * m_radius * m_weight * pmrf.m_mesh.bounds.size.x;
			break;
		}
	}

	public override void Apply (ref Vector3 v, ref Vector3 n, Transform t)
	{
		base.Apply(ref v, ref n, t);
		
		Vector3 bendVector = m_endPoint - m_startPoint;
		if(bendVector.magnitude == 0)
			return;
		
		v = Scale(t,v);
		
		Vector3 currentOnBendVector = m_startPoint + bendVector.normalized * Vector3.Dot(bendVector.normalized,v-m_startPoint);
		// t2 is the projected distance as a fraction of the segment length, so a projection behind
		// the start still gives a positive value. The dot test below leaves such vertices unbent.
		float t2 = (currentOnBendVector - m_startPoint).magnitude/bendVector.magnitude;
		
		t2 = Mathf.Clamp01(t2);
		
		bendVector.Normalize();
		if(Vector3.Dot(currentOnBendVector - m_startPoint, m_endPoint - m_startPoint) >= 0)
		{
			Vector3 l = Vector3.left;
			Vector3 f = Vector3.forward;
			Vector3 u = Vector3.up;
			// Morph on X axis
			if(m_axis == eAxis.X)
			{
				l = Vector3.up;
				f = Vector3.forward;
				u = Vector3.right;
			}
			if(m_axis == eAxis.Z)
			{
				l = Vector3.right;
				f = Vector3.up;
				u = Vector3.forward;
			}

			// Turns the side and forward axes about the bend axis by m_directionAngle degrees,
			// which picks the direction the bend curls.
			l = Quaternion.AngleAxis(m_directionAngle,u) * l;
			l.Normalize();
			f = Quaternion.AngleAxis(m_directionAngle,u) * f;
			f.Normalize();
			
			// The part along l sets the vertex's distance from the arc centre (radius + offset).
			// The part along f passes through unchanged.
			Vector3 xComportment = l * Vector3.Dot(v,l);
			Vector3 zComportment = f * Vector3.Dot(v,f);
			
			if(Mathf.Abs(m_force * m_weight) > 0.0001f)
			{
		
				// Past the end point the angle stays at the end's and the rest runs on straight.
				float bent = t2 * (m_endPoint - m_startPoint).magnitude;
				// The angle starts at π/2, where cos is 0 and sin is 1. At the start point the arc
				// terms therefore reduce to l·offset, restoring the original side position.
				float angleRot = Mathf.PI/2 + m_force * m_weight * bent;
		
				// Apply generic morph defore center pivot line
				v = Vector3.zero;
				float offset = xComportment.magnitude ;
				offset *= Vector3.Dot(xComportment,l) > 0 ? 1 : -1;
				v += - Mathf.Cos(angleRot) * (radius + offset) * bendVector.normalized;
				v += l * (Mathf.Sin(angleRot) * (radius + offset) - radius);
				v += zComportment;
				v += (Mathf.Sin(angleRot) * bendVector + Mathf.Cos(angleRot) * l) * ((currentOnBendVector - m_startPoint).magnitude - bent);
				// Re-adds the start point's coordinate on the chosen axis. CUSTOM adds nothing.
				if(m_axis == eAxis.Z)
					v.z += m_startPoint.z;
				if(m_axis == eAxis.Y)
					v.y += m_startPoint.y;
				if(m_axis == eAxis.X)
					v.x += m_startPoint.x;
			}
		}
		
		v = UnScale(t,v);
	}
}
