/*
 * Draws an IMGUI panel over the left third of the screen. It has a toggle for the animator and one
 * 0..1 slider per shape key and per modifier, writing weights straight into the morpher. Any
 * slider that moves flags the morpher for a mesh refresh.
 */
using UnityEngine;

[AddComponentMenu("PolyMorpher/PolyMorpher GUI")]
[RequireComponent(typeof(PolyMorpherBase))]
public class PolyMorpherGUI : MonoBehaviour
{

    private PolyMorpherBase m_morpher;
    private PolyMorpherAnimator m_morpherAnimator = null;

    public GUISkin m_skin;

    void Awake()
    {
        m_morpher = GetComponent<PolyMorpherBase>();
        m_morpherAnimator = GetComponent<PolyMorpherAnimator>();
    }

    void OnGUI()
    {
        GUI.skin = m_skin;
        GUILayout.BeginArea(new Rect(0, 0, Screen.width / 3f, Screen.height));
        GUILayout.Label("PolyMorpher Sample");
        if (m_morpherAnimator != null)
        {
            // A disabled animator stops running Update, so its fields no longer override these
            // sliders.
            m_morpherAnimator.enabled = GUILayout.Toggle(m_morpherAnimator.enabled, "enable animation");
        }
        bool shapeChanged = false;
        float lastValue = 0;

        GUILayout.Label("> Morph shapes :");
        foreach (PolyMorpherBase.ShapeKey s in m_morpher.m_vertexShapeKey)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(s.name, GUILayout.Width(150));
            // Recording the weight before the slider lets a change be detected per row.
            lastValue = s.weight;
            s.weight = GUILayout.HorizontalSlider(s.weight, 0, 1);
            if (lastValue != s.weight)
                shapeChanged = true;
            GUILayout.EndHorizontal();
        }
        GUILayout.Label("> Modifiers :");
        foreach (PolyMorpherModifier pm in m_morpher.m_modifiers)
        {
            GUILayout.BeginHorizontal();
            // pm.name is the modifier's GameObject name, not m_name.
            GUILayout.Label(pm.name, GUILayout.Width(150));
            lastValue = pm.m_weight;
            pm.m_weight = GUILayout.HorizontalSlider(pm.m_weight, 0, 1);
            if (lastValue != pm.m_weight)
                shapeChanged = true;
            GUILayout.EndHorizontal();
        }

        // Requests a rebuild on the next Morph even when m_alwayRefresh is off.
        if (shapeChanged)
            m_morpher.m_needRefresh = true;

        GUILayout.EndArea();
    }
}
