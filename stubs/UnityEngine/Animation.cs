// Stand-in of the Unity engine (4.x API): the Animation component, its default clip and the clip's state.
// Not the engine itself: no curves are evaluated.
using System;

namespace UnityEngine
{
	public sealed class AnimationClip : Object { }

	public sealed class AnimationState
	{
		public float speed = 1f;
	}

	public sealed class Animation : Behaviour
	{
		public AnimationClip clip;
		[NonSerialized] AnimationState state;

		// The default clip plays by itself (playAutomatically) and loops while the component runs.
		public bool isPlaying { get { return clip != null && Running; } }

		public AnimationState this[string name]
		{
			get { return clip != null && clip.name == name ? state ?? (state = new AnimationState()) : null; }
		}
	}
}
