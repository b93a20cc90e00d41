// Job 30: the ambient behaviours, grouped by what drives them; each one checked.
using System.Linq;
using UnityEngine;
using Xunit;
using static Rig;

public class AmbientTests
{
	/// <summary>
	/// Runs one scene of timer-driven components through shared game time; the checks depend on
	/// their order, since Until only moves time forward.
	/// </summary>
	[Fact]
	public void TimedBehaviours()
	{
		Host.Reset();
		Transform sway = Add<BackgroundSway>("Sway").transform, tilt = Add<IOSTest>("Tilt").transform;
		SinusWiggle wiggle = Add<SinusWiggle>("Wiggle");
		wiggle.animate = true;
		wiggle.transform.rotation = Quaternion.Euler(V(10, 0, 0));
		// Three progress bars share one setup and differ only by mode: index 0 moves its end
		// angle, 1 its start angle and 2 both, as the checks at 0.9 s and 8.5 s compare.
		BuildCircleMesh[] circle = new BuildCircleMesh[3];
		for (int i = 0; i < 3; i++)
		{
			TestProgress progress = Add<TestProgress>("Progress");
			progress.gameObject.AddComponent<MeshFilter>();
			progress.circle = circle[i] = progress.gameObject.AddComponent<BuildCircleMesh>();
			progress.startAngleInsteadOfEndAngle = i == 1;
			progress.bothAngles = i == 2;
		}
		AudioSource loop = Add<AudioSource>("Birds");
		LoopingSounds sounds = loop.gameObject.AddComponent<LoopingSounds>();
		// With StartTime 1 and LoopTime 2, clips are expected at 1, 3, 5 and 7 s: none by 0.9 s,
		// four by 7.5 s, and the fourth repeating the first of the three.
		sounds.Clips = new[] { new AudioClip("A", 1), new AudioClip("B", 1), new AudioClip("C", 1) }.ToList();
		sounds.StartTime = 1;
		sounds.LoopTime = 2;
		// MusicVolume is a static shared with other tests, so it is saved here and put back once
		// the music's volume has been read.
		float volume = Globals.MusicVolume;
		Globals.MusicVolume = 0.4f;
		AudioSource music = Add<AudioSource>("Music");
		music.gameObject.AddComponent<Music>();
		Add<TimedDestruction>("Poof").Lifespan = 1;
		Add<ApplicationControl>("App");
		UnityEngine.Animation spin = Add<UnityEngine.Animation>("Windmill");
		spin.clip = new AnimationClip { name = "Spin" };
		spin.gameObject.AddComponent<AnimationSpeed>().Speed = 2;
		Host.Tilt(V(0.5f, -1, 0));
		Step();
		Near(V(2, 0, 1), tilt.localEulerAngles);

		// By 0.9 s none of the 1 s timers has fired: no clip has played, the Lifespan 1 object
		// still exists and no quit is requested.
		Until(0.9f);
		Assert.Equal(0.4f, music.volume);
		Globals.MusicVolume = volume;
		Assert.Equal(2, spin["Spin"].speed);
		Assert.Empty(loop.PlayedClips);
		Assert.NotNull(GameObject.Find("Poof"));
		Assert.False(Host.QuitRequested);
		float prog = circle[0].endAngle;
		// Progress runs at 30 degrees a game second, so at 0.9 s the end angle is about 27.
		Assert.Equal(30 * Time.time, prog, 2);
		Assert.Equal(new[] { prog, 360 - prog }, new[] { circle[1].startAngle, circle[2].endAngle });
		Assert.Equal(8, circle[0].GetComponent<MeshFilter>().mesh.vertices.Length);
		// The wiggle yaws by 5·sin(0.5·t) degrees, and the 10 degree pitch set at the start is
		// expected gone from its forward.
		Near(Quaternion.Euler(V(0, Mathf.Sin(Time.time * 0.5f) * 5, 0)) * Vector3.forward, wiggle.transform.forward);
		Host.SetKey(KeyCode.Escape, true);
		Until(1.1f);
		Assert.Null(GameObject.Find("Poof"));
		Assert.True(Host.QuitRequested);
		Until(5);
		Near(V(0, 0.05f, 0), sway.position);
		Until(7.5f);
		Assert.Equal(4, loop.PlayedClips.Count);
		Assert.Equal(3, loop.PlayedClips.Distinct().Count());
		Assert.Same(loop.PlayedClips[0], loop.PlayedClips[3]);
		Until(8.5f);
		Assert.Equal(360 - circle[0].endAngle, circle[2].startAngle, 3);
		Assert.Equal(circle[0].endAngle, circle[2].endAngle, 3);
		Until(10);
		Near(V(-0.05f, 0.05f, 0), sway.position);
		// At 30 degrees a second the bar would reach 360 at 12 s, so by 13 s it is expected back
		// between 0 and 15.
		Until(13);
		Assert.InRange(circle[0].endAngle, 0f, 15f);
	}

	[Fact]
	public void RacerFollowers()
	{
		Host.Reset();
		MelonRacer racer = WorldTests.Racer(V(0, 3, 0));
		racer.Forward = 1;
		AudioClip[] clips = { new AudioClip("A", 1), new AudioClip("B", 1), new AudioClip("C", 1) };
		racer.RollingSounds.AddRange(clips);
		// Triggers sit at z 8 (index 1) and z 4 (index 2); contact between the racer and the one
		// Find returns is ignored, and the clip expected past z 9 is index 2's.
		for (int i = 1; i < 3; i++)
			Box("RollChange", V(0, 1, 12 - 4 * i), Vector3.one, true).AddComponent<RollSoundChange>().NewSoundIndex = i;
		CollisionIgnore ignore = Add<CollisionIgnore>("Ignore");
		ignore.ColliderA = racer.collider;
		ignore.ColliderB = GameObject.Find("RollChange").collider;
		VelocitySpinner spinner = Add<VelocitySpinner>("Spinner");
		spinner.Target = racer.GetComponent<CharacterMotor>();
		spinner.SpinFactor = 0.1f;
		spinner.JumpDampening = 0.5f;
		AvoidanceVelocityPointerFollow avoid = Add<AvoidanceVelocityPointerFollow>("Avoid");
		avoid.FollowTarget = racer;
		// Only the wall is on layer 14, and the avoider is expected at its near face, z 29.5, not
		// at the fence at z 20.
		Box("Wall", V(0, 1, 30), Vector3.one).layer = 14;
		Box("Fence", V(0, 1, 20), Vector3.one);
		Rigidbody ball = Add<Rigidbody>("Ball");
		ball.useGravity = false;
		ball.velocity = V(3, 0, 4);
		VelocityPointerFollow pointer = Add<VelocityPointerFollow>("Pointer");
		pointer.followTarget = ball;
		pointer.followDistance = 2;
		pointer.heightOffset = 1;
		LineRenderer line = Add<LineRenderer>("Laser");
		line.transform.position = V(50, 1, 0);
		line.gameObject.AddComponent<LaserEffect>();
		GameObject target = Box("Target", V(50, 1, 10), Vector3.one);

		// Sums the expected spin at 0.1 rad per unit travelled on the ground, halved by
		// JumpDampening in the air; after 61 frames it must match the spinner's turn from forward,
		// in degrees.
		float angle = 0;
		Vector3 last = racer.transform.position;
		for (int i = 0; i < 61; i++)
		{
			Step();
			angle += Vector3.Distance(last, last = racer.transform.position) * (spinner.Target.IsGrounded() ? 0.1f : 0.05f);
		}
		Assert.True(spinner.transform.forward.y < 0);
		Assert.Equal(angle * Mathf.Rad2Deg, Vector3.Angle(Vector3.forward, spinner.transform.forward), 1);

		TestLevel.RunUntil(() => racer.transform.position.z > 9, 5);
		Assert.Same(clips[2], racer.GetComponents<AudioSource>()[1].clip);
		Near(V(0, 1, 29.5f), avoid.transform.position);
		Assert.InRange(avoid.distanceToObstacle + racer.transform.position.z, 28.9f, 29.1f);
		// The ball moves along (0.6, 0, 0.8), so 2 units ahead plus 1 up gives (1.2, 1, 1.6) from
		// where it was one frame earlier.
		Near(ball.position - ball.velocity * TestLevel.Frame + V(1.2f, 1, 1.6f), pointer.transform.position);
		// The laser ends 9.5 along z, at the near face of the unit target at z 10; once the target
		// is off, the end is expected at 300.
		Near(V(0, 0, 9.5f), Host.LinePositions(line)[1]);
		target.SetActive(false);
		Step();
		Near(V(0, 0, 300), Host.LinePositions(line)[1]);
	}
}
