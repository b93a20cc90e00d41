/*
 * Starts and joins the race. At set-up every racer gets this manager and the first waypoint, the
 * racer named by Globals.PlayerMelon becomes the player (tag "Player", driven by its Player, handed
 * the on-screen buttons) and the level load is logged. Once every Start has run, RaceInitialized is
 * raised and the intro cinematics play; when they finish or are skipped the race starts and the
 * camera follows the player. Reaching the start waypoint counts a lap, and a racer past NumberOfLaps finishes; the
 * player finishing ends the race. Racers that need a respawn are brought back after RespawnDelay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaceManager : MonoBehaviour
{
	public int NumberOfLaps = 3;
	public float RespawnDelay = 2f;
	public Waypoint FirstWaypoint;
	public List<MelonRacer> Racers = new List<MelonRacer>();
	public List<MelonRacer> FinishedRacers = new List<MelonRacer>();
	public Dictionary<MelonRacer, int> FinishedRaceTimes = new Dictionary<MelonRacer, int>();
	public MelonRacer playerRacer;
	public float RaceStartTime;
	public CinematicsControl CinematicsStart;
	public CameraControl CameraControl;
	public ServerMessenger ServerMessenger;
	public Button LeftButton;
	public Button RightButton;
	public Button StopButton;
	public Button PowerupButton;

	public event EventHandler RaceInitialized;
	public event EventHandler PostRaceStarted;
	public event EventHandler RaceEnded;

	bool initialized;
	bool started;

	void Start()
	{
		Globals.State = Globals.RaceState.Init;
		foreach (MelonRacer racer in Racers)
		{
			racer.RaceManager = this;
			racer.Init(FirstWaypoint);
			racer.WaypointReached += HandleWaypointReached;
			racer.RespawnNeeded += HandleRespawnNeeded;
			if (racer.Name == Globals.PlayerMelon.ToString())
			{
				playerRacer = racer;
			}
		}

		playerRacer.tag = "Player";
		Player player = playerRacer.GetComponent<Player>();
		player.MyMelon = playerRacer;
		player.RegisterButtonControls(LeftButton, RightButton, StopButton, PowerupButton);
		player.Init();
		player.enabled = true;

		ServerMessenger.LogLevelLoaded();
	}

	void Update()
	{
		if (!initialized)
		{
			initialized = true;
			Raise(RaceInitialized);
			CinematicsStart.Finished += HandleCinematicsFinished;
			CinematicsStart.Execute();
		}

		Racers.Sort();
	}

	void HandleCinematicsFinished(object sender, EventArgs e)
	{
		if (started)
		{
			return;
		}
		started = true;
		Globals.State = Globals.RaceState.Started;
		RaceStartTime = Time.time;
		CameraControl.MyMelon = playerRacer;
		Raise(PostRaceStarted);
	}

	void HandleWaypointReached(object sender, EventArgs e)
	{
		MelonRacer racer = (MelonRacer)sender;
		Waypoint reached = ((MelonRacer.WaypointReachedEventArgs)e).WaypointReaced;
		if (reached.Number != 0 || racer.FinishedPlace != -1)
		{
			return;
		}

		racer.Lap();
		if (racer.CurrentLap > NumberOfLaps)
		{
			Finish(racer);
		}
	}

	void Finish(MelonRacer racer)
	{
		racer.FinishedPlace = FinishedRacers.Count;
		FinishedRacers.Add(racer);
		FinishedRaceTimes[racer] = Mathf.RoundToInt((Time.time - RaceStartTime) * 1000);

		if (racer == playerRacer)
		{
			Globals.State = Globals.RaceState.Finished;
			ServerMessenger.LogRaceCompleted();
			Statistics.Submit(Statistics.StatType.NumRacesCompleted);
			if (racer.FinishedPlace == 0)
			{
				Statistics.Submit(Statistics.StatType.NumFirstPlace);
			}
			Raise(RaceEnded);
		}
	}

	void HandleRespawnNeeded(object sender, EventArgs e)
	{
		MelonRacer racer = (MelonRacer)sender;
		racer.Deactivate();
		StartCoroutine(RespawnDelayed(racer));
	}

	IEnumerator RespawnDelayed(MelonRacer racer)
	{
		yield return new WaitForSeconds(RespawnDelay);
		racer.Respawn();
	}

	void Raise(EventHandler handler)
	{
		if (handler != null)
		{
			handler(this, null);
		}
	}
}
