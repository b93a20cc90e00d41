using UnityEngine;

[AddComponentMenu("PolyMorpher/PolyMorpher Animator")]
[RequireComponent(typeof(PolyMorpher))]
[RequireComponent(typeof(Animation))]
public class PolyMorpherAnimator : PolyMorpherAnimatorBase
{
}
