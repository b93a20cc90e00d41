/*
 * Adds the shared morphing component to the PolyMorpher add-component menu.
 */
using UnityEngine;

[AddComponentMenu("PolyMorpher/PolyMorpher")]
public class PolyMorpher : PolyMorpherBase
{
}
