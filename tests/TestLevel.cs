// Test helpers: a fresh engine and the example's race level (set up: every Start has run), run frame by frame.
using System;
using UnityEngine;

public static class TestLevel
{
	public const float Frame = 1f / 60f;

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
