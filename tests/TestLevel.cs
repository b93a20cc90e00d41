// Test helpers: a fresh engine and the example's race level (set up: every Start has run), run frame by frame.
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class TestLevel
{
	public const float Frame = 1f / 60f;
	public static readonly ScoreServer Server = new ScoreServer(0);

	// From the first test on, posts to the game's fixed score-server address go to a stand-in here.
	[ModuleInitializer]
	internal static void KeepPostsLocal()
	{
		Server.Start();
		PointAt(Server);
	}

	public static void PointAt(ScoreServer server) { HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port); }

	public static RaceManager LoadRace(Globals.Melon melon)
	{
		Host.Reset();
		PauseManager.Instance.Reset();
		Globals.PlayerMelon = melon;
		RaceLevel.Register();
		Host.LoadLevel(RaceLevel.Name);
		Host.Step(Frame);
		return GameObject.Find("RaceManager").GetComponent<RaceManager>();
	}

	// Loads the race and skips the intro, so the race has started.
	public static RaceManager StartRace(Globals.Melon melon)
	{
		RaceManager race = LoadRace(melon);
		Host.Step(Frame);
		race.CinematicsStart.Skip();
		return race;
	}

	// Runs frames until the condition holds; false if it never did within the seconds given.
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		float end = Time.time + seconds;
		while (!condition())
		{
			if (Time.time > end) return false;
			Host.Step(Frame);
		}
		return true;
	}

	public static void Run(float seconds)
	{
		RunUntil(() => false, seconds);
	}
}
