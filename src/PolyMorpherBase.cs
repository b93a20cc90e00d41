using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
[ExecuteInEditMode]
public class PolyMorpherBase : MonoBehaviour
{		
	[HideInInspector]
	public MeshFilter mf;
	[HideInInspector]
	public SkinnedMeshRenderer smr;
	[HideInInspector]
	public MeshCollider mc;
	
	public Mesh m_originalMesh;
	[HideInInspector]
	public Vector3[] m_originalVertexList;
	[HideInInspector]
	public Vector3[] m_originalNormalList;
	[HideInInspector]
	public Vector3[] m_normalList;
	
	public bool m_needRefresh;
	
	[System.Serializable]
	public class ShapeKey
	{
		public string name;
		public Vector3[] vertices;
		public float weight;
		public List<KeyValuePair<int,Vector3>> morphData = new List<KeyValuePair<int, Vector3>>();
	}
	
    /// <summary>
	/// The shape key.
    /// </summary>
	[HideInInspector]
	public List<ShapeKey> m_vertexShapeKey = new List<ShapeKey>();
	
	/// <summary>
	/// The vertex data list
	/// </summary>
	[HideInInspector]
	public List<VertexData> m_vertexDatalist;
	
	/// <summary>
	///  Number of computed vertex
	/// </summary>
	[HideInInspector]
	public int m_computedVertex = 0;
	
	/// <summary>
	///  Number of computed triangle
	/// </summary>
	[HideInInspector]
	public int m_computedTriangle = 0;
	
	/// <summary>
	/// Vertex to manage vertex form Unity
	/// </summary>
	[HideInInspector]
	public VertexData[] m_vertexIDToVertexData;
	
	/// <summary>
	/// The size of the dot.
	/// </summary>
	[HideInInspector]
	public float m_selectionDotSize = 0.01f;
	
	/// <summary>
	/// Show or hide morphers gizmo.
	/// </summary>
	[HideInInspector]
	public bool m_showGizmo = true;
	
	/// <summary>
	/// The middle position compute in shapekey 0
	/// </summary>
	[HideInInspector]
	public Vector3 m_middlePos = Vector3.zero;

	/* Store current vertex for internal process */
	private Vector3[] vlst;
	private Vector3[] nlst;
	
	[HideInInspector]
	public Mesh m_mesh;
	[HideInInspector]
	public List<float> m_shapeMorphValue;
	[HideInInspector]
	public List<float> m_modifierValue;
	
	public Dictionary<string, ShapeKey> m_shapeKeyByName = new Dictionary<string, ShapeKey>();
	
	public List<PolyMorpherModifier> m_modifiers = new List<PolyMorpherModifier>();
	
	public bool m_alwayRefresh = true;
	public bool m_extraSmooth;
	
	private void Awake()
	{
		if(m_originalMesh != null)
			Init();
	}
	
	public void Init()
	{
		mf = GetComponent<MeshFilter>();
		smr = GetComponent<SkinnedMeshRenderer>();
		mc = GetComponent<MeshCollider>();
		
		m_shapeMorphValue = new List<float>();
		m_modifierValue = new List<float>();
		foreach(ShapeKey s in m_vertexShapeKey)
			m_shapeMorphValue.Add(s.weight);	
		foreach(PolyMorpherModifier pm in m_modifiers)
			m_modifierValue.Add(pm.m_weight);
			
		if(mf == null && smr == null && mc == null)
		{
			Debug.LogError("PolyMorpher need MeshFilter, SkinnedMeshRenderer or MeshCollider. Add one of these script before.");
			Destroy(this);
		}
		
		// Fill the name dictionnary
		m_shapeKeyByName.Clear();
		foreach(ShapeKey s in m_vertexShapeKey)
		{
			m_shapeKeyByName.Add(s.name,s);
		}
		
		if(mf != null)
		{
			// Apply original mesh
			if(m_originalMesh != null)
				mf.mesh = m_originalMesh;
			// Save original mesh
			mf.mesh = (Mesh)Instantiate(mf.sharedMesh);
			m_mesh = mf.sharedMesh;
		}
		
		if(smr != null)
		{
			// Apply original mesh
			if(m_originalMesh != null)
				smr.sharedMesh = m_originalMesh;
			// Save original mesh
			smr.sharedMesh = (Mesh)Instantiate(smr.sharedMesh);
			m_mesh = smr.sharedMesh;
		}
		
		if(mc != null)
			mc.sharedMesh = m_mesh;
		
		// First refresh
		m_needRefresh = true;
		
		// Update shape key in editor
		if(!Application.isPlaying && m_originalMesh != null)
		{
			Morph();
		}
	}
	
	public void SetShapeWeight(int id, float weight)
	{
		if(id >= 0 && id < m_vertexShapeKey.Count)
			m_vertexShapeKey[id].weight = Mathf.Clamp01(weight);
	}

	public void SetShapeWeight(string name, float weight)
	{
		if(m_shapeKeyByName.ContainsKey(name))
			m_shapeKeyByName[name].weight = Mathf.Clamp01(weight);
	}
	
	public void Update()
	{
		if(!Application.isPlaying)
			return;
		Morph();
	}
	
	/// <summary>
	/// Morph the vertex to the shape described in Unity, compute all changes and refresh mesh if needed
	/// </summary>
	public void Morph()
	{
        // Check every shape key with previous value 
		for(int i = 0; i < m_vertexShapeKey.Count; i++)
		{
			if(m_shapeMorphValue[i] != m_vertexShapeKey[i].weight)
				m_needRefresh = true;
			m_shapeMorphValue[i] = m_vertexShapeKey[i].weight;
		}

        // Check every modifier with previous value 
		for(int i = 0; i < m_modifiers.Count; i++)
		{
			if(m_modifierValue[i] != m_modifiers[i].m_weight)
				m_needRefresh = true;
			m_modifierValue[i] = m_modifiers[i].m_weight;
		}
		
		if(m_needRefresh || m_alwayRefresh)
		{	
			if(m_mesh != null)
			{
				m_mesh.vertices = GetMorph(true);
				ComputeNormals(m_mesh);
				if(mc != null)
				{
					mc.sharedMesh = null; // Recalculate collider
					mc.sharedMesh = m_mesh;
				}
			}
			m_needRefresh = false;
		}
	}

	/// <summary>
	/// Get the morphed vertex list from 0 to current
	/// </summary>
	/// <returns><c>vlst</c> Morphed Vertex list of the mesh</returns>
    /// <param name="ApplyModifiers">Should the modifiers be applied</param>
	public Vector3[] GetMorph(bool ApplyModifiers)
	{
		if(vlst == null || vlst.Length != m_originalVertexList.Length )
		{
			vlst = (Vector3[])m_originalVertexList.Clone();
		}
		
		if(m_vertexDatalist == null || m_vertexDatalist.Count == 0)
			return vlst;
		
		if(nlst == null || nlst.Length != m_originalVertexList.Length )
		{
			nlst = (Vector3[])m_originalNormalList.Clone();
		}
		
		float[] currentWeight = new float[vlst.Length];
		
		for(int onV = 0; onV < m_originalVertexList.Length; ++onV)
		{
			vlst[onV] = Vector3.zero;	
			currentWeight[onV] = 0;
			nlst[onV] = m_originalNormalList[onV];
		}
		float totalWeight = 0;
		foreach(ShapeKey s in m_vertexShapeKey)
		{
			// On applique seulement si présent
			if(s.weight > 0)
			{
				for(int j = 0; j < m_originalVertexList.Length; ++j)
				{
                    if (m_originalVertexList[j] != s.vertices[j])
                    {
                        vlst[j] += s.vertices[j] * Mathf.Clamp(s.weight, 0, 1);
                        currentWeight[j] += s.weight;
                    }
				}
				totalWeight += Mathf.Clamp(s.weight, 0, 1);
			}
		}
		
		foreach(VertexData currentVertex in m_vertexDatalist)
		{
			int firstV = currentVertex.vertexIds[0];
			
			if(currentWeight[firstV] < 1)
			{
				vlst[firstV] += (1 - currentWeight[firstV]) * m_originalVertexList[firstV];
				currentWeight[firstV] = 1;
			}
			vlst[firstV] /= currentWeight[firstV];
			
			foreach(int id in currentVertex.vertexIds)
				vlst[id] = vlst[currentVertex.vertexIds[0]];
			
		}
		
		if(!ApplyModifiers)
		{
			return vlst;
		}
		if(m_modifiers != null)
		{
			foreach(PolyMorpherModifier pm in m_modifiers)
			{
				if(pm != null)
				{
					if(pm.m_weight != 0)
					{
						pm.ComputeConst(this);
						foreach(VertexData currentVertex in m_vertexDatalist)
						{
							int firstV = currentVertex.vertexIds[0];
							
							pm.Apply(ref vlst[firstV], ref nlst[firstV], transform);
							foreach(int id in currentVertex.vertexIds)
								vlst[id] = vlst[currentVertex.vertexIds[0]];
						
						}
					}
				}
			}
		}
		m_normalList = nlst;
		
		return vlst;
	}
	
	/// <summary>
	/// Computes the normals.
	/// </summary>
	public void ComputeNormals(Mesh m)
	{
		Vector3[] n = (Vector3[])m.normals.Clone();
		m.normals = null;
		Vector3[] v = (Vector3[])m.vertices.Clone();
		int[] t = (int[])m.triangles.Clone();
		int[] ti = new int[3];
		
		for(int onV = 0; onV < n.Length; ++onV)
		{
			n[onV] = Vector3.zero;
		}
		
		for(int onT = 0; onT < t.Length; ++onT)
		{
			int onTriIndex = t[onT];
			// Update current triangle :
			
			ti[onT % 3] = onTriIndex;
			if(onT % 3 == 2)
			{
				// Update normal
				for(int o = 0; o < 3; ++o)
				{
					Vector3 vec = -Vector3.Cross((v[ti[(o+2) % 3]]-v[ti[o]]).normalized,(v[ti[(o+1) % 3]]-v[ti[o]]).normalized);
					n[ti[o]] += vec;
				}
			}
		}
		
		if(m_extraSmooth)
		{
			// Average for identic vertex
			foreach(VertexData currentVertex in m_vertexDatalist)
			{
				Vector3 averageVector = Vector3.zero;
				foreach(int id in currentVertex.vertexIds)
				{
					averageVector += n[id];
				}
				averageVector.Normalize();
				foreach(int id in currentVertex.vertexIds)
					n[id] = averageVector;
			}
		}
		else
		{
			for(int i = 0; i < n.Length; ++i)
			{
				n[i].Normalize();
			}
		}
		
		m.normals = n;
	}
	
	/// <summary>
	/// Vertex Data of the mesh to manage selection and vertex links
	/// </summary>
	[System.Serializable]
	public class VertexData
	{
		/// <summary>
		/// The identifier of the vertex
		/// </summary>
		public int id;
		
		/// <summary>
		/// If the vertex is currently selected
		/// </summary>
		public bool selected;
		
		/// <summary>
		/// The position of the vertex
		/// </summary>
		public Vector3 position;
		
		/// <summary>
        /// The last position of the vertex (changed from polymorpher.cs)
		/// </summary>
		public Vector3 lastPosition;
		
		/// <summary>
		/// The vertex that are stackes on this vertex
		/// </summary>
		public List<int> vertexIds = new List<int>();
		
		/// <summary>
		/// The neighbour of the vertex
		/// </summary>
		public List<int> neighbourList = new List<int>();
		
		public Color color = new Color(1f,1f,1f,0f);
		
		public Vector3 Normal(Vector3[] normals)
		{
			Vector3 n = Vector3.zero;
			foreach(int id in vertexIds)
			{
				n += normals[id];
			}
			return n.normalized;
		}
		
		public void SetPosition(Vector3[] list, Vector3 position)
		{
			foreach(int id in vertexIds)
			{
				list[id] = position;
			}
		}
	}
}
