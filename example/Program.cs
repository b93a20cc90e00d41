/*
 * The start: plays the host's part. Registers and loads the race level, then runs frames holding
 * Space and steering the player toward its next waypoint until the race ends, and prints the
 * standings. The game's own log goes to standard output as it runs.
 */
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		RaceLevel.Register();
		Host.LoadLevel(RaceLevel.Name);
		RaceManager race = GameObject.Find("RaceManager").GetComponent<RaceManager>();
		bool ended = false;
		race.RaceEnded += delegate { ended = true; };

		while (!ended && Time.time < 600)
		{
			if (Globals.State == Globals.RaceState.Started)
			{
				RaceLevel.Drive(race.playerRacer);
			}
			Host.Step(1f / 60f);
		}
		for (int i = 0; i < 120; i++)
		{
			Host.Step(1f / 60f);
			System.Threading.Thread.Sleep(5);	// real time for the race-completion post to the score server
		}

		Console.WriteLine("Standings:");
		for (int i = 0; i < race.Racers.Count; i++)
		{
			MelonRacer racer = race.Racers[i];
			int time;
			string shown = race.FinishedRaceTimes.TryGetValue(racer, out time) ? TimeSpan.FromMilliseconds(time).ToString(@"mm\:ss\.ff") : "--";
			Console.WriteLine((i + 1) + ". " + racer.Name + (racer == race.playerRacer ? " (player)" : "") + "  " + shown);
		}
		return ended ? 0 : 1;
	}
}
