/*
 * Abstract base for per-vertex mesh modifiers. ComputeConst builds world-space bounding box
 * corners from the mesh bounds. For the X, Y and Z axes it places the start and end points between
 * the centres of opposite faces, in local space; CUSTOM keeps hand-set points. Subclasses call
 * base.Apply first so the weight is clamped to 0..1 before use. Scale and UnScale bracket their
 * geometry so it runs in scaled local units.
 */
using UnityEngine;

public abstract class PolyMorpherModifier : MonoBehaviour
{	
	public string m_name = string.Empty;
	
	public float m_weight = 1;
	
	public enum eAxis
	{
		X,
		Y,
		Z,
		CUSTOM
	}
	
	/// <summary>
	/// m_axisStart and m_axisEnd are fractions between the two face centres of the chosen axis.
	/// </summary>
	public eAxis m_axis = eAxis.X;
	public float m_axisStart = 0;
	public float m_axisEnd = 1;
	public Vector3 m_startPoint = Vector3.zero;
	public Vector3 m_endPoint = Vector3.up;
	
	public float m_startFactor = 1;
	public float m_endFactor = 1;
	
	/// <summary>
	/// These corners are filled by ComputeBoundingBox and read by ComputeConst: top is +y, front
	/// +z, right +x in mesh space.
	/// </summary>
	protected Vector3 topFrontRight;
	protected Vector3 topFrontLeft;
	protected Vector3 topBackRight;
	protected Vector3 topBackLeft;
	protected Vector3 bottomFrontRight;
	protected Vector3 bottomFrontLeft;
	protected Vector3 bottomBackRight;
	protected Vector3 bottomBackLeft;
	
	public virtual void ComputeConst(PolyMorpherBase pmfr)
	{
		Transform t = pmfr.transform;
		Bounds b = pmfr.m_mesh.bounds;
		ComputeBoundingBox(t,b);
		switch(m_axis)
		{
			case eAxis.X:
			Vector3 va = (topBackLeft + topFrontLeft + bottomBackLeft + bottomFrontLeft) / 4;
			Vector3 vb = (topBackRight + topFrontRight + bottomBackRight + bottomFrontRight) / 4;
			// Example: with an identity transform and bounds x from -1 to 1, fractions 0 and 1
			// give start (-1,0,0) and end (1,0,0). A fraction of 0.5 gives the centre.
			m_startPoint = t.InverseTransformPoint((vb - va)*m_axisStart + va);
			m_endPoint = t.InverseTransformPoint((vb - va)*m_axisEnd + va);
			break;
			case eAxis.Y:
			va = (bottomBackLeft + bottomBackRight + bottomFrontLeft + bottomFrontRight) / 4;
			vb = (topBackLeft + topBackRight + topFrontLeft + topFrontRight) / 4;
			m_startPoint = t.InverseTransformPoint((vb - va)*m_axisStart + va);
			m_endPoint = t.InverseTransformPoint((vb - va)*m_axisEnd + va);
			break;
			case eAxis.Z:
			va = (bottomBackLeft + bottomBackRight + topBackLeft + topBackRight) / 4;
			vb = (bottomFrontLeft + bottomFrontRight + topFrontLeft + topFrontRight) / 4;
			m_startPoint = t.InverseTransformPoint((vb - va)*m_axisStart + va);
			m_endPoint = t.InverseTransformPoint((vb - va)*m_axisEnd + va);
			break;
		}
		
	}

	/// <summary>
	/// Clamping writes back to the field, so an out-of-range weight stays corrected afterwards.
	/// </summary>
	public virtual void Apply(ref Vector3 v, ref Vector3 n, Transform t)
	{
        // Clamp value
		m_weight = Mathf.Clamp01(m_weight);
	}
	
	/// <summary>
	/// Applies only localScale, with no rotation or position. A zero scale component makes UnScale
	/// divide by zero.
	/// </summary>
	public Vector3 Scale(Transform t, Vector3 v)
	{
		v.x *= t.localScale.x;
		v.y *= t.localScale.y;
		v.z *= t.localScale.z;
		return v;
	}
	
	public Vector3 UnScale(Transform t, Vector3 v)
	{
		v.x /= t.localScale.x;
		v.y /= t.localScale.y;
		v.z /= t.localScale.z;
		return v;
	}
	
	public void ComputeBoundingBox(Transform t, Bounds bounds)
	{
		topFrontRight = t.TransformPoint(bounds.center + bounds.extents);
	    topFrontLeft = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, 1)));
	    topBackRight = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, 1, -1)));
	    topBackLeft = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, -1)));
	 
	    bottomFrontRight = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, 1)));
	    bottomFrontLeft = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, 1)));
	    bottomBackRight = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, -1)));
	    bottomBackLeft = t.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, -1)));
	}
}
