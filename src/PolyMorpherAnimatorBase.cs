/*
 * Mirrors the first twenty shape key weights of a sibling morpher as plain float fields, so an
 * Animation clip can key them. Start copies the existing weights into the fields. Update then
 * pushes the fields back only while the Animation plays. Each push goes through SetWeight, which
 * clamps to 0..1 and skips slots whose value has not changed since the last push. Start must have
 * run before Update, because it is the only place the morpher reference is set.
 */
using UnityEngine;

[AddComponentMenu("")]
public class PolyMorpherAnimatorBase : MonoBehaviour
{
	private PolyMorpherBase m_morpher;
	
	public float m_shape1 = 0;
	public float m_shape2 = 0;
	public float m_shape3 = 0;
	public float m_shape4 = 0;
	public float m_shape5 = 0;
	public float m_shape6 = 0;
	public float m_shape7 = 0;
	public float m_shape8 = 0;
	public float m_shape9 = 0;
	public float m_shape10 = 0;
	public float m_shape11 = 0;
	public float m_shape12 = 0;
	public float m_shape13 = 0;
	public float m_shape14 = 0;
	public float m_shape15 = 0;
	public float m_shape16 = 0;
	public float m_shape17 = 0;
	public float m_shape18 = 0;
	public float m_shape19 = 0;
	public float m_shape20 = 0;
	
	/// <summary>
	/// One entry per field: the clamped value SetWeight last saw for that slot. It starts at 0, so
	/// a field at 0 writes nothing on the first push.
	/// </summary>
	private float[] m_lastValue = new float[20];
	
	private void Start ()
	{
		m_morpher = GetComponent<PolyMorpherBase>();
		// onShape advances only while a key exists. With 3 keys, m_shape1..m_shape3 take their
		// weights and m_shape4..m_shape20 become 0.
		int onShape = 0;
		m_shape1 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape2 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape3 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape4 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape5 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape6 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape7 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape8 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape9 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape10 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape11 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape12 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape13 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape14 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape15 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape16 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape17 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape18 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape19 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
		m_shape20 = onShape < m_morpher.m_vertexShapeKey.Count ? m_morpher.m_vertexShapeKey[onShape++].weight : 0;
	}
	
	private void Update()
	{
		// Pushes only during playback, so weights set by the GUI or SetShapeWeight are left alone
		// while the clip is stopped.
		if(GetComponent<UnityEngine.Animation>().isPlaying)
			ApplyWeight(m_morpher);
	}
	
    /// <summary>
    /// The slot order is fixed: m_shape1 drives key 0 and m_shape20 drives key 19. Keys past index
    /// 19 are never touched.
    /// </summary>
    public void ApplyWeight(PolyMorpherBase m)
	{
		if (m == null)
			return;
		
		int onShape = 0;
		SetWeight(m,ref m_shape1, onShape++);
		SetWeight(m,ref m_shape2, onShape++);
		SetWeight(m,ref m_shape3, onShape++);
		SetWeight(m,ref m_shape4, onShape++);
		SetWeight(m,ref m_shape5, onShape++);
		SetWeight(m,ref m_shape6, onShape++);
		SetWeight(m,ref m_shape7, onShape++);
		SetWeight(m,ref m_shape8, onShape++);
		SetWeight(m,ref m_shape9, onShape++);
		SetWeight(m,ref m_shape10, onShape++);
		SetWeight(m,ref m_shape11, onShape++);
		SetWeight(m,ref m_shape12, onShape++);
		SetWeight(m,ref m_shape13, onShape++);
		SetWeight(m,ref m_shape14, onShape++);
		SetWeight(m,ref m_shape15, onShape++);
		SetWeight(m,ref m_shape16, onShape++);
		SetWeight(m,ref m_shape17, onShape++);
		SetWeight(m,ref m_shape18, onShape++);
		SetWeight(m,ref m_shape19, onShape++);
		SetWeight(m,ref m_shape20, onShape++);			
	}
	
	/// <summary>
	/// The field is clamped in place through ref. For example, a field of 1.4 writes 1 to the key
	/// and becomes 1, with last value 1. Next frame 1 equals 1, so the key is not rewritten even if
	/// something else changed it meanwhile.
	/// </summary>
	private void SetWeight(PolyMorpherBase m, ref float w, int shapeID)
	{
		if(m.m_vertexShapeKey.Count > shapeID && m_lastValue[shapeID] != w)
			m.m_vertexShapeKey[shapeID].weight = Mathf.Clamp01(w);
		w = Mathf.Clamp01(w);
		m_lastValue[shapeID] = w;		
	}
}
