// Jobs 28 (cameras) and 29 (tractor).
using UnityEngine;
using Xunit;
using static Rig;

/// <summary>
/// Checks the race cameras and the tractor by building small scenes from boxes and named objects,
/// running them with TestLevel frame by frame, then asserting positions, rotations, current angles
/// and played clips. Each test starts with Host.Reset, so no test depends on another's objects.
/// Behind is the shared check: the camera must sit within 0.01 of the point `height` above and
/// `distance` behind the target along the target's own axes, and must face the target within one
/// degree.
/// </summary>
public class WorldTests
{
	/// <summary>
	/// Builds a melon at `at` on a 200 x 200 ground box, activating it before MelonRacer is added.
	/// </summary>
	internal static MelonRacer Racer(Vector3 at)
	{
		Box("Ground", V(0, -0.5f, 0), V(200, 1, 200));
		GameObject go = RaceLevel.Make("Oscar", null);
		go.transform.position = at;
		go.AddComponent<CharacterController>();
		go.AddComponent<CharacterMotor>();
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioSource>();
		RaceLevel.Make("melon_mesh", go.transform);
		RaceLevel.Make("melon_face", go.transform);
		go.SetActive(true);
		return go.AddComponent<MelonRacer>();
	}

	static void Behind(Transform camera, Transform target, float height, float distance)
	{
		// For a target at (0, 1, 0) with no rotation, height 3 and distance 6 give (0, 4, -6).
		Near(target.TransformPoint(0, height, -distance), camera.position, 0.01f);
		Assert.True(Vector3.Angle(target.position - camera.position, camera.forward) < 1f);
	}

	[Fact]
	public void CameraFollowsItsMelonAndTriggersSwitchAngles()
	{
		Host.Reset();
		MelonRacer melon = Racer(V(0, 1, 0));
		GameObject go = RaceLevel.Make("Main Camera", null);
		go.tag = "MainCamera";
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		CameraControl control = go.AddComponent<CameraControl>();
		control.Angles = new[] { new CameraControl.CameraAngle { distance = 6, height = 3, damping = 3 },
			new CameraControl.CameraAngle { distance = 2, height = 10, damping = 3, smoothRotation = true, rotationDamping = 5 } };
		control.MyMelon = melon;
		go.SetActive(true);
		CameraAngleChange change = Box("AngleChange", V(7, 2.5f, 10), V(8, 5, 3), true).AddComponent<CameraAngleChange>();
		change.Initialize = true;
		change.AngleIndex = 1;
		TestLevel.Run(3);
		Behind(go.transform, melon.transform, 3, 6);

		// (10, 1, 10) is inside the AngleChange trigger, which spans x 3 to 11 and z 8.5 to 11.5.
		melon.transform.position = V(10, 1, 10);
		melon.transform.rotation = Quaternion.Euler(V(0, 90, 0));
		TestLevel.Run(0.5f);
		// The angle is still 0 after half a second, but must be angle 1 three seconds later.
		Assert.Same(control.Angles[0], control.CurrentAngle);
		TestLevel.Run(3);
		Assert.Same(control.Angles[1], control.CurrentAngle);
		Behind(go.transform, melon.transform, 10, 2);

		// With control off, the camera must not follow the melon back to the origin.
		melon.CanControl = false;
		melon.transform.position = Vector3.zero;
		Vector3 stays = go.transform.position;
		TestLevel.Run(0.5f);
		Assert.Equal(stays, go.transform.position);
	}

	[Fact]
	public void SmoothFollowAndMouseLook()
	{
		Host.Reset();
		SmoothFollow follow = Add<SmoothFollow>("Camera");
		Transform target = follow.target = new GameObject("Target").transform;
		target.position = V(5, 0, 5);
		TestLevel.Run(3);
		Behind(follow.transform, target, 3, 3);
		target.gameObject.SetActive(false);
		target.position = Vector3.zero;
		TestLevel.Run(0.5f);
		// (5, 3, 2) is 3 above and 3 behind the target's last active spot, so a disabled target is
		// not followed.
		Near(V(5, 3, 2), follow.transform.position);

		MouseLook[] look = new MouseLook[3];
		for (int i = 0; i < 3; i++)
		{
			look[i] = Add<MouseLook>("Look");
			look[i].axes = (MouseLook.RotationAxes)i;
		}
		Host.SetAxis("Mouse X", 1);
		Host.SetAxis("Mouse Y", 1);
		// Five steps of input 1 must give 75 degrees of yaw and -60 of pitch, shown as 300, on the
		// axes each mode turns.
		Step(5);
		Near(V(300, 75, 0), look[0].transform.localEulerAngles);
		Near(V(0, 75, 0), look[1].transform.localEulerAngles);
		Near(V(300, 0, 0), look[2].transform.localEulerAngles);
	}

	[Fact]
	public void TractorLoopsItsWaypointsHonkingWhereMarked()
	{
		Host.Reset();
		Box("Ground", V(0, -0.5f, 0), V(200, 1, 200)).layer = 8;
		Box("Roof", V(0, 3, 15), V(100, 1, 100));
		Transform path = new GameObject("TractorWaypoints").transform;
		// Created as 2, 1, 10, but expected back in numeric order 1, 2, 10, where a string sort
		// would give 1, 10, 2.
		foreach (string name in new[] { "2", "1", "10" })
		{
			TractorWaypoint w = Box(name, V(name == "10" ? 30 : 0, 5, name == "1" ? 30 : 15), Vector3.one * 4, true, path).AddComponent<TractorWaypoint>();
			w.Initialize = true;
			w.PlayHornSound = name == "1";
		}
		GameObject go = Box("Tractor", V(0, 0.5f, 0), Vector3.one);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<AudioSource>();
		Tractor tractor = go.AddComponent<Tractor>();
		tractor.Initialize = true;
		tractor.Speed = 8;
		tractor.CurrentWaypoint = path.Find("1").GetComponent<TractorWaypoint>();
		tractor.HornSound = new AudioClip("Horn", 1);
		Transform body = RaceLevel.Make("Body", go.transform).transform;
		for (int i = 0; i < 4; i++) RaceLevel.Make("Wheel", body);

		// Starting at 1, the tractor must pass 2 and 10 and then wrap to 1 and 2, each within 15
		// seconds.
		foreach (string next in new[] { "2", "10", "1", "2" })
			Assert.True(TestLevel.RunUntil(() => tractor.CurrentWaypoint.name == next, 15), next);
		Assert.Equal(new[] { "1", "2", "10" }, tractor.Waypoints.ConvertAll(w => w.name));
		// The waypoints were placed at y 5, above the roof, but must end at y 0, the ground's top.
		Assert.All(tractor.Waypoints, w => Assert.Equal(0f, w.transform.position.y));
		Assert.Equal(new[] { tractor.HornSound, tractor.HornSound }, go.audio.PlayedClips);
		Assert.NotEqual(Quaternion.identity, body.GetChild(3).localRotation);
	}
}
