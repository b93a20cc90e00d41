// Jobs 26 (melon faces) and 27 (mesh morphing); helpers shared by this tests.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Rig;

public static class Rig
{
	public static readonly Vector3[] Quad = { Vector3.zero, Vector3.right, Vector3.up, V(1, 1, 0), Vector3.zero };

	public static void Near(Vector3 e, Vector3 a, float within = 1e-3f) { Assert.True(Vector3.Distance(e, a) < within, e + " expected, got " + a); }

	public static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

	public static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	public static void Until(float time) { while (Time.time < time) Step(); }

	public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Host.Step(TestLevel.Frame); }

	public static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger = false, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = at;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	// A quad facing -z, its vertex 4 stacked on vertex 0, with the shape keys given.
	public static PolyMorpher Morpher(GameObject go, params Vector3[][] keys)
	{
		Vector3 back = -Vector3.forward;
		Mesh mesh = new Mesh { vertices = Quad, normals = new[] { back, back, back, back, back }, triangles = new[] { 0, 2, 1, 2, 3, 1 } };
		go.AddComponent<MeshFilter>();
		PolyMorpher m = go.AddComponent<PolyMorpher>();
		m.m_originalMesh = mesh;
		m.m_originalVertexList = Quad;
		m.m_originalNormalList = mesh.normals;
		m.m_vertexDatalist = new List<PolyMorpherBase.VertexData>();
		for (int i = 0; i < 4; i++)
			m.m_vertexDatalist.Add(new PolyMorpherBase.VertexData { vertexIds = new List<int> { i, i == 0 ? 4 : i } });
		for (int i = 0; i < keys.Length; i++)
			m.m_vertexShapeKey.Add(new PolyMorpherBase.ShapeKey { name = "Key" + i, vertices = keys[i] });
		return m;
	}

	public static Vector3[] Key(int vertex, Vector3 to)
	{
		Vector3[] v = (Vector3[])Quad.Clone();
		v[vertex] = to;
		return v;
	}
}

public class FaceTests
{
	static FaceAnimation Sheet(bool loop)
	{
		FaceAnimation f = Add<FaceAnimation>("Face");
		f.gameObject.AddComponent<AudioSource>();
		f.MyMesh = f.gameObject.AddComponent<MeshRenderer>();
		f.SpriteCount = 4;
		f.TileX = f.TileY = 2;
		f.Speed = 0.1f;
		f.Loop = loop;
		f.PauseFrames.Add(2);
		f.PauseTimes.Add(0.5f);
		f.AudioFrames.Add(new FaceAnimation.AudioFrame { Frame = 1, Audio = new AudioClip("Blip", 0.1f) });
		return f;
	}

	static void Shows(FaceAnimation f, float u, float v)
	{
		Assert.Equal(new Vector2(u, v), f.MyMesh.material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void FaceAnimationStepsPausesSoundsAndStopsOrLoops()
	{
		Host.Reset();
		FaceAnimation once = Sheet(false), loop = Sheet(true);
		Step();
		Shows(once, 0, 0.5f);
		once.Play();
		loop.Play();
		float start = Time.time;
		Until(start + 0.05f);
		Shows(once, 0.5f, 0.5f);
		Until(start + 0.55f);
		Shows(once, 0, 0);
		Until(start + 0.85f);
		Shows(once, 0, 0.5f);
		Shows(loop, 0.5f, 0.5f);
		Assert.Single(once.audio.PlayedClips);
		Assert.Equal(2, loop.audio.PlayedClips.Count);
	}

	static FaceMorph Face(Globals.Melon melon)
	{
		GameObject go = RaceLevel.Make("Face", null);
		go.AddComponent<AudioSource>().clip = new AudioClip("Cheer", 5);
		FaceMorph f = go.AddComponent<FaceMorph>();
		f.sequence = melon;
		f.morpher = Morpher(go, Key(1, V(1, 0, -1)), Key(2, V(0, 1, -1)), Key(3, Vector3.one));
		f.melonieBlinkingEye = f.garyEyeLids = RaceLevel.Make("Eye", go.transform).AddComponent<MeshRenderer>();
		f.melonieMouth = f.garyMouth = Morpher(RaceLevel.Make("Mouth", go.transform), Key(1, Vector3.one));
		f.melonieLips = f.garyDrool = Morpher(RaceLevel.Make("Lips", go.transform), Key(1, Vector3.one));
		f.melonieLips.gameObject.SetActive(melon != Globals.Melon.Melonie);
		go.SetActive(true);
		return f;
	}

	static float W(PolyMorpher m, int key = 0) { return m.m_vertexShapeKey[key].weight; }

	[Fact]
	public void EachFacePlaysItsMorphsAndResetPutsThemBack()
	{
		Host.Reset();
		FaceMorph[] all = { Face(Globals.Melon.Oscar), Face(Globals.Melon.Spike), Face(Globals.Melon.Melonie), Face(Globals.Melon.Gary) };
		FaceMorph oscar = all[0], spike = all[1], melonie = all[2], gary = all[3];
		Step();
		foreach (FaceMorph f in all) f.Play();
		Until(Time.time + 0.8f);
		Assert.Equal(new[] { 0.5f, 0.13f, 1 }, new[] { W(gary.morpher), gary.garyEyeLids.material.GetTextureOffset("_MainTex").y, W(gary.garyDrool) });
		Until(Time.time + 0.55f);
		Assert.Equal(new[] { 1, -1, 0.8f, 1, -0.02f }, new[] { W(oscar.morpher, 1), oscar.morpher.m_mesh.vertices[2].z, W(spike.morpher, 1),
			W(melonie.melonieLips), melonie.melonieMouth.transform.localPosition.y });
		Assert.True(melonie.melonieLips.gameObject.activeSelf && !melonie.melonieMouth.gameObject.activeSelf);
		Assert.True(oscar.audio.isPlaying);

		foreach (FaceMorph f in all) f.Reset();
		Assert.False(oscar.audio.isPlaying);
		Assert.Equal(new[] { 0, 0.2f, 0.5f, 0, 0, 0, 0 }, new[] { W(oscar.morpher, 1), W(oscar.morpher, 2), W(spike.morpher), W(spike.morpher, 1),
			W(melonie.melonieLips), melonie.melonieMouth.transform.localPosition.y, W(gary.morpher) });
		Assert.True(melonie.melonieMouth.gameObject.activeSelf && !melonie.melonieLips.gameObject.activeSelf);
	}
}

public class MorphTests
{
	[Fact]
	public void KeysBlendTheAnimatorAndGUISetWeights()
	{
		Host.Reset();
		GameObject go = RaceLevel.Make("Morph", null);
		PolyMorpher m = Morpher(go, Key(0, V(0, 0, -2)), Key(0, V(2, 0, 0)));
		PolyMorpherAnimator animator = go.AddComponent<PolyMorpherAnimator>();
		UnityEngine.Animation animation = go.GetComponent<UnityEngine.Animation>();
		animation.clip = new AnimationClip { name = "Smile" };
		go.AddComponent<PolyMorpherGUI>();
		go.SetActive(true);
		Step();
		animator.m_shape1 = 0.5f;
		m.SetShapeWeight(5, 1f);
		Step(2);
		Vector3[] v = m.m_mesh.vertices, n = m.m_mesh.normals;
		Near(V(0, 0, -1), v[0]);
		Near(v[0], v[4]);
		Near(V(1, 1, -1).normalized, n[0]);

		Host.EnterGUI("Key1", 1f);
		Host.EnterGUI("enable animation", false);
		Step();
		animator.m_shape1 = 1f;
		m.SetShapeWeight("Key0", 3f);
		Step();
		Assert.False(animator.enabled);
		Assert.Equal(1f, m.m_vertexShapeKey[0].weight);
		Near(V(1, 0, -1), m.m_mesh.vertices[4]);

		animation.clip = null;
		animator.enabled = true;
		animator.m_shape1 = 0.2f;
		Step();
		Assert.Equal(1f, m.m_vertexShapeKey[0].weight);
	}

	static Vector3[] Reshape<T>(float weight, System.Action<T> set) where T : PolyMorpherModifier
	{
		Host.Reset();
		GameObject go = RaceLevel.Make("Morph", null);
		T modifier = go.AddComponent<T>();
		modifier.m_weight = weight;
		Morpher(go).m_modifiers.Add(modifier);
		set(modifier);
		go.SetActive(true);
		Step();
		return go.GetComponent<MeshFilter>().mesh.vertices;
	}

	[Fact]
	public void EachModifierReshapesByWeight()
	{
		Near(V(0, 0, -0.25f), Reshape<PolyMorpherInflate>(0.5f, i => i.m_amplitude = 0.5f)[4]);
		Assert.Equal(Quad, Reshape<PolyMorpherInflate>(0f, i => i.m_amplitude = 0.5f));
		Vector3[] v = Reshape<PolyMorpherNoise>(1f, i => { i.m_amplitude = 0.5f; i.m_period = 90; i.m_random = 0; });
		Assert.Equal(-0.5f * Mathf.Sin(Time.time * 90), v[3].z, 4);
		v = Reshape<PolyMorpherSpherify>(1f, s => s.m_radius = 1.2f);
		Near(V(1.2f, 0, 0), v[1]);
		Near(Quad[3], v[3]);
		// A local cubify reaches the corners of its own cube: v[1] within it, v[3] beyond it.
		v = Reshape<PolyMorpherCubify>(1f, c => c.m_side = 0.8f);
		Near(V(0.8f, 0, 0), v[1]);
		Near(Quad[3], v[3]);
		v = Reshape<PolyMorpherBend>(1f, b => { });
		Near(V(3 * Mathf.Sin(1), 3 * Mathf.Cos(1) - 2, 0), v[3]);
		// Bending along z curls towards x, so the radius takes the mesh's x extent (1), not its y (3).
		v = Reshape<PolyMorpherBend>(1f, b =>
		{
			b.m_axis = PolyMorpherModifier.eAxis.Z;
			PolyMorpher m = b.GetComponent<PolyMorpher>();
			m.m_originalVertexList = new[] { Vector3.zero, Vector3.right, V(0, 3, 0), Vector3.forward, Vector3.zero };
			m.m_originalMesh.vertices = m.m_originalVertexList;
			m.m_originalMesh.RecalculateBounds();
		});
		Near(V(2 * Mathf.Cos(1) - 2, 0, 2 * Mathf.Sin(1)), v[3]);
	}
}
