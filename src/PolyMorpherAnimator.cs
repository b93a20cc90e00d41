/*
 * Menu-visible animator needing a PolyMorpher and an Animation beside it.
 */
using UnityEngine;

[AddComponentMenu("PolyMorpher/PolyMorpher Animator")]
[RequireComponent(typeof(PolyMorpher))]
[RequireComponent(typeof(UnityEngine.Animation))]
public class PolyMorpherAnimator : PolyMorpherAnimatorBase
{
}
