/*
 * The host's part: builds a race level in code, as a level file would lay it out. Ground, a closed
 * loop of waypoints, the four racers with their melon_mesh and melon_face children, the camera with
 * CameraControl, the intro cinematics, the four on-screen buttons, the RaceManager and a
 * ServerMessenger. Objects are built inactive and switched on together, so each Awake sees the
 * values set here, as with a loaded scene.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RaceLevel
{
	public const string Name = "Farm";
	public static readonly string[] Melons = { "Oscar", "Gary", "Melonie", "Spike" };
	public const float TrackRadius = 30f;
	public const int WaypointCount = 8;

	static List<GameObject> built = new List<GameObject>();

	// Registers the level, so Application.LoadLevel("Farm") builds it.
	public static void Register()
	{
		Host.RegisterLevel(Name, delegate { Build(); });
	}

	public static RaceManager Build()
	{
		built.Clear();

		// The ground's top is at -1.2, so racers ride at y = -0.2, where MelonRacer holds a floating one.
		GameObject ground = Make("Ground", null);
		ground.transform.position = new Vector3(0, -1.7f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

		Waypoint[] waypoints = new Waypoint[WaypointCount];
		for (int i = 0; i < WaypointCount; i++)
		{
			GameObject go = Make("Waypoint" + i, null);
			go.transform.position = TrackPoint(i);
			BoxCollider trigger = go.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.size = new Vector3(8, 4, 8);
			waypoints[i] = go.AddComponent<Waypoint>();
			waypoints[i].Number = i;
		}
		for (int i = 0; i < WaypointCount; i++)
		{
			Waypoint w = waypoints[i];
			w.NextWaypoint = waypoints[(i + 1) % WaypointCount];
			w.transform.LookAt(w.NextWaypoint.transform);
			w.LeftDistanceCheckers = new Vector3[] { w.transform.position - w.transform.right * 4 };
			w.RightDistanceCheckers = new Vector3[] { w.transform.position + w.transform.right * 4 };
		}

		GameObject chunks = Host.MakePrefab(new GameObject("Chunks"));
		chunks.AddComponent<ChunksControl>().LifeSpan = 2f;
		chunks.GetComponent<ChunksControl>().myChunks = new GameObject[0];
		GameObject poof = Host.MakePrefab(new GameObject("Poof"));
		poof.AddComponent<TimedDestruction>().Lifespan = 1f;

		List<MelonRacer> racers = new List<MelonRacer>();
		Vector3 start = waypoints[0].transform.position;
		Vector3 along = waypoints[0].transform.forward;
		for (int i = 0; i < Melons.Length; i++)
		{
			Vector3 side = waypoints[0].transform.right * (i - 1.5f) * 1.5f;
			racers.Add(MakeRacer(Melons[i], start - along * (6 + i % 2 * 2) + side, along, chunks, poof));
		}

		GameObject cameraObject = Make("Main Camera", null);
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioSource>();
		cameraObject.transform.position = start - along * 20 + Vector3.up * 10;
		CameraControl cameraControl = cameraObject.AddComponent<CameraControl>();
		CameraControl.CameraAngle angle = new CameraControl.CameraAngle();
		angle.distance = 6;
		angle.height = 3;
		angle.damping = 3;
		cameraControl.Angles = new CameraControl.CameraAngle[] { angle };

		GameObject cinematics = Make("Cinematics", null);
		CinematicsControl cinematicsControl = cinematics.AddComponent<CinematicsControl>();
		GameObject stepObject = Make("1", cinematics.transform);
		CinematicStep step = stepObject.AddComponent<CinematicStep>();
		step.StartPoint = start + Vector3.up * 15 + along * 10;
		step.EndPoint = start - along * 12 + Vector3.up * 3;
		step.LookAtTarget = start;
		step.MoveSpeed = 200;

		GameObject managerObject = Make("RaceManager", null);
		// Added first, so it starts first: the session exists before the level load is logged.
		ServerMessenger messenger = managerObject.AddComponent<ServerMessenger>();
		RaceManager race = managerObject.AddComponent<RaceManager>();
		race.NumberOfLaps = 2;
		race.FirstWaypoint = waypoints[0];
		race.Racers = racers;
		race.CinematicsStart = cinematicsControl;
		race.CameraControl = cameraControl;
		race.ServerMessenger = messenger;
		race.ServerMessenger.RaceManager = race;
		race.LeftButton = MakeButton("LeftButton", 0.05f);
		race.RightButton = MakeButton("RightButton", 0.25f);
		race.StopButton = MakeButton("StopButton", 0.55f);
		race.PowerupButton = MakeButton("PowerupButton", 0.8f);

		foreach (GameObject go in built)
		{
			go.SetActive(true);
		}
		return race;
	}

	public static Vector3 TrackPoint(int index)
	{
		float a = index * 2 * Mathf.PI / WaypointCount;
		return new Vector3(Mathf.Sin(a) * TrackRadius, -0.2f, Mathf.Cos(a) * TrackRadius);
	}

	// Holds Space and the arrow key that turns the racer toward its next waypoint, as a player would.
	public static void Drive(MelonRacer racer)
	{
		Vector3 to = racer.NextWaypoint.transform.position - racer.transform.position;
		float side = Vector3.Cross(racer.transform.forward, to).y;
		float off = Vector3.Angle(racer.transform.forward, new Vector3(to.x, 0, to.z));
		Host.SetKey(KeyCode.Space, true);
		Host.SetKey(KeyCode.LeftArrow, off > 3 && side < 0);
		Host.SetKey(KeyCode.RightArrow, off > 3 && side > 0);
	}

	public static Texture2D Blank()
	{
		return new Texture2D(64, 64);
	}

	public static GameObject Make(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		else
		{
			go.SetActive(false);
			built.Add(go);
		}
		return go;
	}

	static MelonRacer MakeRacer(string name, Vector3 position, Vector3 forward, GameObject chunks, GameObject poof)
	{
		GameObject go = Make(name, null);
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(forward);
		go.AddComponent<CharacterController>();
		CharacterMotor motor = go.AddComponent<CharacterMotor>();
		motor.movement.maxForwardSpeed = 15;
		motor.movement.maxGroundAcceleration = 30;
		motor.movement.gravity = 20;
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Player>().enabled = false;
		MelonRacer racer = go.AddComponent<MelonRacer>();
		racer.Name = name;
		racer.MaxTurn = 10;
		racer.StartingHitPoints = 100;
		racer.ChunksControl = chunks.GetComponent<ChunksControl>();
		racer.DisappearCloudPrefab = poof;
		racer.RollingSounds.Add(new AudioClip(name + "Rolling", 1f));
		Make("melon_mesh", go.transform).AddComponent<MeshFilter>();
		Make("melon_face", go.transform);
		return racer;
	}

	static Button MakeButton(string name, float x)
	{
		GameObject go = Make(name, null);
		go.transform.position = new Vector3(x, 0.05f, 0);
		go.AddComponent<GUITexture>().texture = Blank();
		return go.AddComponent<Button>();
	}
}
