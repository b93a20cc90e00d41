/*
 * Plays the race level as a whole. A loaded race runs its intro cinematic and starts, and the
 * player's melon drives every lap until the race ends with its time recorded. A racer that
 * explodes or disappears comes back at the waypoint it last passed. The player is steered with
 * RaceLevel.Drive, and time is advanced with TestLevel's run helpers.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
	[Fact]
	public void TheChosenMelonRacesItsLapsAndTheRaceEndsWithItsTime()
	{
		RaceManager race = TestLevel.LoadRace(Globals.Melon.Gary);
		bool started = false, ended = false;
		race.PostRaceStarted += delegate { started = true; };
		race.RaceEnded += delegate { ended = true; };
		MelonRacer player = race.playerRacer;
		Assert.Equal("Gary", player.Name);
		Assert.Equal("Player", player.tag);
		Assert.Same(race.FirstWaypoint, player.NextWaypoint);

		Transform cam = Camera.main.transform;
		CinematicStep step = race.CinematicsStart.GetComponentInChildren<CinematicStep>();
		float off = 0;
		// off keeps the largest angle between the camera's line to the step's end point and the
		// step's own path until the race starts.
		Assert.True(TestLevel.RunUntil(() => { if (!started) off = System.Math.Max(off, Vector3.Angle(step.EndPoint - cam.position, step.EndPoint - step.StartPoint)); return started; }, 10), "the intro cinematics end and the race starts");
		Assert.True(off < 1f, "the camera keeps to the intro path until the race starts");
		Assert.Equal(Globals.RaceState.Started, Globals.State);
		int laps = 0;
		player.LapCompleted += delegate { laps++; };
		Assert.True(TestLevel.RunUntil(() => { RaceLevel.Drive(player); return ended; }, 120), "the race ends");

		// LapCompleted fires once more than NumberOfLaps before the race ends.
		Assert.Equal(race.NumberOfLaps + 1, laps);
		Assert.Equal(Globals.RaceState.Finished, Globals.State);
		Assert.Same(player, race.FinishedRacers[0]);
		Assert.Same(player, race.Racers[0]);
		// Times are stored in whole milliseconds: 83.4567 s gives 83457.
		Assert.Equal(Mathf.RoundToInt((Time.time - race.RaceStartTime) * 1000), race.FinishedRaceTimes[player]);
	}

	[Fact]
	public void AnExplodedOrVanishedRacerComesBackAtItsLastWaypoint()
	{
		RaceManager race = TestLevel.StartRace(Globals.Melon.Oscar);
		MelonRacer player = race.playerRacer;
		TestLevel.RunUntil(() => { RaceLevel.Drive(player); return player.LastWaypoint.Number == 1; }, 20);
		Waypoint last = player.LastWaypoint;

		player.TakeDamage(player.HitPoints);
		Host.Step(TestLevel.Frame);
		Assert.False(player.gameObject.activeSelf);
		Assert.True(player.IsRespawining);

		Assert.True(TestLevel.RunUntil(() => player.gameObject.activeSelf, race.RespawnDelay + 1));
		Assert.True(Vector3.Distance(last.GetRespawnPoint(), player.transform.position) < 0.5f);
		// The respawned racer stands within 0.5 m of the waypoint's respawn point and faces the
		// waypoint within 1 degree. The camera sits at the waypoint's camera point.
		Assert.True(Vector3.Angle(last.transform.position - player.transform.position, player.transform.forward) < 1f);
		Assert.True(Vector3.Distance(last.GetCameraPoint(), Camera.main.transform.position) < 1f);
		Assert.Equal(player.StartingHitPoints, player.HitPoints);
		Assert.True(player.CanControl);
		Assert.False(player.IsRespawining);

		MelonRacer other = race.Racers.Find(r => r != player);
		// Disappear hides the racer at once and leaves a Poof, and the racer returns within
		// RespawnDelay plus 1 s.
		other.Disappear();
		Assert.False(other.gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("Poof(Clone)"));
		Assert.True(TestLevel.RunUntil(() => other.gameObject.activeSelf, race.RespawnDelay + 1));
	}
}
