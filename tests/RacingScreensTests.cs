// Jobs #3-#6: the racing HUD, the in-race menu, the race results and the phone controls, each in the
// example's race level with the objects its scripts are given.
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public static class Gui
{
	static int placed;
	static ScoreServer server;

	// The game's posts go to the score server stand-in on this machine, set before any test makes a WWW.
	[ModuleInitializer]
	internal static void KeepPostsLocal()
	{
		server = new ScoreServer(0);
		server.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
	}

	// A GUI object with a blank texture (32 px square at 1024 wide) at its own spot on the screen.
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = RaceLevel.Make(name, parent);
		go.transform.position = new Vector3(0.05f + placed % 10 * 0.09f, 0.1f + placed / 10 % 8 * 0.1f, 0);
		placed++;
		go.AddComponent<GUITexture>().texture = RaceLevel.Blank();
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// A screen of the given buttons, hidden.
	public static GameObject Panel(string name, Transform parent, params string[] buttons)
	{
		GameObject go = RaceLevel.Make(name, parent);
		foreach (string b in buttons) Add<Button>(b, go.transform);
		go.SetActive(false);
		return go;
	}

	public static T Part<T>(GameObject screen, string name) where T : Component
	{
		return screen.transform.Find(name).GetComponent<T>();
	}

	public static TextWithShadow Text(string name, Transform parent)
	{
		GameObject go = RaceLevel.Make(name, parent);
		go.AddComponent<GUIText>();
		TextWithShadow text = go.AddComponent<TextWithShadow>();
		text.childText = RaceLevel.Make("Shadow", go.transform).AddComponent<GUIText>();
		return text;
	}

	public static PlayerRaceTime Clock(Transform parent, RaceManager race)
	{
		PlayerRaceTime time = RaceLevel.Make("Time", parent).AddComponent<PlayerRaceTime>();
		time.RaceManager = race;
		time.Numbers = Textures(10);
		time.M1 = Add<GUITexture>("M1", time.transform); time.M2 = Add<GUITexture>("M2", time.transform);
		time.S1 = Add<GUITexture>("S1", time.transform); time.S2 = Add<GUITexture>("S2", time.transform);
		time.L1 = Add<GUITexture>("L1", time.transform); time.L2 = Add<GUITexture>("L2", time.transform);
		return time;
	}

	public static Texture2D[] Textures(int count)
	{
		Texture2D[] textures = new Texture2D[count];
		for (int i = 0; i < count; i++) textures[i] = RaceLevel.Blank();
		return textures;
	}

	// Loads the race level with what the test adds to it (built inactive, switched on by the test).
	public static RaceManager Race(Globals.Melon melon, Action<RaceManager> add)
	{
		Host.Reset();
		PauseManager.Instance.Reset();
		placed = 0;
		Globals.PlayerMelon = melon;
		Host.RegisterLevel(RaceLevel.Name, delegate { add(RaceLevel.Build()); });
		Host.RegisterLevel("Menu", delegate { });
		Host.LoadLevel(RaceLevel.Name);
		Host.Step(TestLevel.Frame);
		return GameObject.Find("RaceManager").GetComponent<RaceManager>();
	}

	public static void Click(string button) { Click(GameObject.Find(button).transform); }

	// A mouse click released over the point 8 px inside the object's corner.
	public static void Click(Transform at)
	{
		Host.MoveMouse(new Vector3(at.position.x * Screen.width + 8, at.position.y * Screen.height + 8, 0));
		Host.MouseButton(0, false);
		Host.Step(TestLevel.Frame);
	}

	public static void Touch(params Vector2[] points)
	{
		Host.SetTouches(Array.ConvertAll(points, p => new Touch { fingerId = (int)p.x, position = p, phase = TouchPhase.Stationary }));
	}
}

public class RacingScreensTests
{
	static void DriveUntil(MelonRacer player, Func<bool> condition)
	{
		Assert.True(TestLevel.RunUntil(() => { RaceLevel.Drive(player); return condition(); }, 120));
	}

	// "mmsscc" as the six digit textures show it.
	static string Shown(RaceTime t)
	{
		return string.Concat(Array.ConvertAll(new[] { t.M1, t.M2, t.S1, t.S2, t.L1, t.L2 }, g => Array.IndexOf(t.Numbers, g.texture)));
	}

	static string Digits(int ms)
	{
		return string.Format("{0:00}{1:00}{2:00}", ms / 60000, ms / 1000 % 60, ms % 1000 / 10);
	}

	[Fact]
	public void TheHudShowsLapsPositionPowerupRingAndClock()
	{
		PlayerRacingGUI hud = null;
		RaceManager race = Gui.Race(Globals.Melon.Spike, r =>
		{
			GameObject go = RaceLevel.Make("HUD", null);
			hud = go.AddComponent<PlayerRacingGUI>();
			hud.RaceManager = r;
			hud.PowerupButton = r.PowerupButton;
			foreach (string f in new[] { "Boost", "Shield", "TNT", "Carrot", "GlueBomb", "SeedGun", "SuperMelon" })
				typeof(PlayerRacingGUI).GetField(f + "Icon").SetValue(hud, RaceLevel.Blank());
			hud.LapNumbersYellow = Gui.Textures(9);
			hud.PosNumbers = Gui.Textures(10);
			hud.PosAbbrev = Gui.Textures(4);
			hud.PowerupIcon = Gui.Add<GUITexture>("PowerupIcon", go.transform);
			hud.LapNumIcon = Gui.Add<GUITexture>("LapNumIcon", go.transform);
			hud.PosNumIcon = Gui.Add<GUITexture>("PosNumIcon", go.transform);
			hud.PosAbbrevIcon = Gui.Add<GUITexture>("PosAbbrevIcon", go.transform);
			GameObject ring = RaceLevel.Make("Ring", go.transform);
			ring.AddComponent<MeshFilter>();
			hud.PowerupUsage = ring.AddComponent<PowerupUsage>();
			hud.PowerupUsage.circle = ring.AddComponent<BuildCircleMesh>();
			hud.PowerupUsage.enabled = false;
			hud.PlayerTime = Gui.Clock(go.transform, r);
			go.SetActive(true);
		});
		MelonRacer player = race.playerRacer;
		race.CinematicsStart.Skip();
		Host.Step(TestLevel.Frame);
		Assert.Equal(3, race.Racers.IndexOf(player));
		Assert.Same(hud.PosNumbers[3], hud.PosNumIcon.texture);
		Assert.Same(hud.PosAbbrev[3], hud.PosAbbrevIcon.texture);

		Type[] kinds = { typeof(Boost), typeof(Shield), typeof(TNT), typeof(CarrotMissile), typeof(GlueBomb), typeof(GatlingSeedGun), typeof(SuperMelon) };
		Texture[] icons = { hud.BoostIcon, hud.ShieldIcon, hud.TNTIcon, hud.CarrotIcon, hud.GlueBombIcon, hud.SeedGunIcon, hud.SuperMelonIcon };
		for (int i = 0; i < kinds.Length; i++)
		{
			GameObject held = new GameObject(kinds[i].Name);
			held.SetActive(false);
			player.CurrentPowerup = null;
			player.PickUpPowerup((Powerup)held.AddComponent(kinds[i]));
			Assert.Same(icons[i], hud.PowerupIcon.texture);
		}

		// A powerup with energy picked up on the track: the ring follows its Energy, expiry clears all.
		player.CurrentPowerup = null;
		hud.PowerupButton.enabled = false;
		GameObject box = new GameObject("Powerup");
		box.transform.position = player.transform.position;
		box.AddComponent<BoxCollider>().isTrigger = true;
		Powerup powerup = box.AddComponent<Powerup>();
		powerup.MaxEnergy = 2;
		Host.Step(TestLevel.Frame);
		Assert.Same(powerup, player.CurrentPowerup);
		Assert.True(hud.PowerupButton.enabled);
		Assert.Equal(0f, hud.PowerupUsage.circle.startAngle);
		Assert.Equal(360f, hud.PowerupUsage.circle.endAngle);
		powerup.Energy = 0.5f;
		Host.Step(TestLevel.Frame);
		Host.Step(TestLevel.Frame);
		Assert.Equal(135f, hud.PowerupUsage.circle.startAngle);
		Assert.Equal(225f, hud.PowerupUsage.circle.endAngle);
		Assert.Equal(20, hud.PowerupUsage.GetComponent<MeshFilter>().mesh.vertices.Length);
		powerup.Expire();
		Host.Step(TestLevel.Frame);
		Assert.Null(hud.PowerupIcon.texture);
		Assert.False(hud.PowerupButton.enabled);
		Assert.Equal(0f, hud.PowerupUsage.circle.endAngle);

		PlayerRaceTime clock = hud.PlayerTime;
		Assert.Equal(Mathf.RoundToInt((Time.time - race.RaceStartTime) * 1000), clock.Milliseconds);
		Assert.Equal(Digits(clock.Milliseconds), Shown(clock));
		for (int lap = 1; lap <= race.NumberOfLaps; lap++)
		{
			DriveUntil(player, () => player.CurrentLap == lap);
			Assert.Same(hud.LapNumbersYellow[lap - 1], hud.LapNumIcon.texture);
		}
		DriveUntil(player, () => Globals.State == Globals.RaceState.Finished);
		TestLevel.Run(1);
		Assert.Same(hud.PosNumbers[0], hud.PosNumIcon.texture);
		Assert.Same(hud.PosAbbrev[0], hud.PosAbbrevIcon.texture);
		Assert.Same(hud.LapNumbersYellow[race.NumberOfLaps - 1], hud.LapNumIcon.texture);
		Assert.Equal(race.FinishedRaceTimes[player], clock.Milliseconds);
		Assert.Equal(Digits(clock.Milliseconds), Shown(clock));
	}

	[Fact]
	public void TheInRaceMenuPausesSwitchesScreensAndQuitsToTheMenu()
	{
		GameGUI gui = null;
		Func<RaceManager> load = () => Gui.Race(Globals.Melon.Gary, r =>
		{
			GameObject go = RaceLevel.Make("GameGUI", null);
			Transform t = go.transform;
			gui = go.AddComponent<GameGUI>();
			gui.Initialize = true;
			gui.RaceManager = r;
			gui.TutorialScreen = Gui.Panel("TutorialScreen", t, "SkipCinematicsButton");
			gui.TutorialScreen.SetActive(true);
			gui.GameScreen = Gui.Panel("GameScreen", t, "PauseButton");
			gui.PauseScreen = Gui.Panel("PauseScreen", t, "ResumeButton", "SettingsButton", "HelpButton", "QuitButton");
			gui.SettingsScreen = Gui.Panel("SettingsScreen", t, "BackToMenuButton");
			gui.HelpScreen = Gui.Panel("HelpScreen", t, "BackToMenuButton", "PrevButton", "NextButton");
			HelpCarousel help = gui.HelpScreen.AddComponent<HelpCarousel>();
			help.Steps = new[] { RaceLevel.Make("Step", t).transform };
			help.PrevButton = Gui.Part<Button>(gui.HelpScreen, "PrevButton");
			help.NextButton = Gui.Part<Button>(gui.HelpScreen, "NextButton");
			gui.ConfirmQuitScreen = Gui.Panel("ConfirmQuitScreen", t, "YesQuitButton", "NoQuitButton");
			gui.LoadingScreen = Gui.Panel("LoadingScreen", t);
			gui.RaceResultsScreen = Gui.Panel("RaceResultsScreen", t, "ToSubmitScoreButton");
			gui.SubmitScoreScreen = Gui.Panel("SubmitScoreScreen", t, "ToHighScoresButton", "SubmitButton");
			SubmitScoreScreen submit = gui.SubmitScoreScreen.AddComponent<SubmitScoreScreen>();
			submit.RaceManager = r;
			submit.PlayerTime = Gui.Clock(gui.SubmitScoreScreen.transform, r);
			submit.ServerMessage = Gui.Text("Message", gui.SubmitScoreScreen.transform);
			submit.entryForm = RaceLevel.Make("Form", gui.SubmitScoreScreen.transform);
			submit.submitButton = Gui.Part<Button>(gui.SubmitScoreScreen, "SubmitButton");
			gui.HighScoresScreen = Gui.Panel("HighScoresScreen", t, "EndRaceButton", "SeeAllButton");
			HighScoresScreen scores = gui.HighScoresScreen.AddComponent<HighScoresScreen>();
			submit.HighScoresScreen = scores;
			scores.serverMessage = Gui.Text("Message", gui.HighScoresScreen.transform);
			scores.scoresList = RaceLevel.Make("List", gui.HighScoresScreen.transform).transform;
			scores.highlight = RaceLevel.Make("Highlight", t).transform;
			scores.seeAllScoresButton = Gui.Part<Button>(gui.HighScoresScreen, "SeeAllButton");
			go.SetActive(true);
		});
		RaceManager race = load();
		Gui.Click("SkipCinematicsButton");
		Assert.Equal(Globals.RaceState.Started, Globals.State);
		Assert.False(gui.TutorialScreen.activeSelf);
		Assert.True(gui.GameScreen.activeSelf);

		Player player = race.playerRacer.GetComponent<Player>();
		Gui.Click("PauseButton");
		Assert.True(gui.PauseScreen.activeSelf);
		Assert.False(gui.GameScreen.activeSelf);
		Assert.Equal(0.000001f, Time.timeScale);
		Assert.False(player.enabled);
		Assert.False(race.playerRacer.enabled);
		Gui.Click("SettingsButton");
		Assert.True(gui.SettingsScreen.activeSelf);
		Gui.Click("BackToMenuButton");
		Gui.Click("HelpButton");
		Assert.True(gui.HelpScreen.activeSelf);
		Assert.False(gui.PauseScreen.activeSelf);
		Assert.False(gui.HelpScreen.GetComponent<HelpCarousel>().NextButton.gameObject.activeSelf);
		Gui.Click("BackToMenuButton");
		Gui.Click("ResumeButton");
		Assert.True(gui.GameScreen.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(player.enabled);

		Gui.Click("PauseButton");
		Gui.Click("QuitButton");
		Assert.True(gui.ConfirmQuitScreen.activeSelf);
		Gui.Click("NoQuitButton");
		Assert.True(gui.PauseScreen.activeSelf);
		Gui.Click("QuitButton");
		Gui.Click("YesQuitButton");
		Assert.Equal("Menu", Host.LoadedLevel);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Globals.RaceState.Init, Globals.State);

		race = load();
		Gui.Click("SkipCinematicsButton");
		DriveUntil(race.playerRacer, () => Globals.State == Globals.RaceState.Finished);
		Assert.True(gui.RaceResultsScreen.activeSelf);
		Assert.False(gui.GameScreen.activeSelf);
		Gui.Click("ToSubmitScoreButton");
		Assert.True(gui.SubmitScoreScreen.activeSelf);
		Assert.Equal("Connecting...", gui.SubmitScoreScreen.GetComponent<SubmitScoreScreen>().ServerMessage.guiText.text);
		Gui.Click("ToHighScoresButton");
		Assert.True(gui.HighScoresScreen.activeSelf);
		Assert.False(gui.SubmitScoreScreen.activeSelf);
		Assert.Equal("Retrieving...", gui.HighScoresScreen.GetComponent<HighScoresScreen>().serverMessage.guiText.text);
		Gui.Click("EndRaceButton");
		Assert.True(gui.LoadingScreen.activeSelf);
		Assert.Equal("Menu", Host.LoadedLevel);
	}

	[Fact]
	public void TheResultsListRacersInRaceOrderWithThePlayerHighlighted()
	{
		RaceResultsScreen results = null;
		RaceManager race = Gui.Race(Globals.Melon.Spike, r =>
		{
			GameObject go = RaceLevel.Make("RaceResultsScreen", null);
			results = go.AddComponent<RaceResultsScreen>();
			results.RaceManager = r;
			results.Names = new Vector2[4];
			results.Times = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				results.Names[i] = new Vector2(0.3f, 0.7f - i * 0.1f);
				results.Times[i] = new Vector2(0.6f, 0.7f - i * 0.1f);
				typeof(RaceResultsScreen).GetField(RaceLevel.Melons[i] + "Name").SetValue(results, Gui.Add<GUITexture>("Name", go.transform));
				typeof(RaceResultsScreen).GetField(RaceLevel.Melons[i] + "Time").SetValue(results, RaceLevel.Make("Time", go.transform).transform);
			}
			results.Highlight = RaceLevel.Make("Highlight", go.transform).transform;
			go.SetActive(true);
		});
		Action placed = delegate
		{
			for (int i = 0; i < 4; i++)
			{
				string name = race.Racers[i].Name;
				Vector3 at = ((Component)typeof(RaceResultsScreen).GetField(name + "Name").GetValue(results)).transform.position;
				Assert.True(at == new Vector3(0.3f, 0.7f - i * 0.1f, 0), name);
				at = ((Transform)typeof(RaceResultsScreen).GetField(name + "Time").GetValue(results)).position;
				Assert.True(at == new Vector3(0.6f, 0.7f - i * 0.1f, 0), name);
			}
			Assert.Equal(0.66f - race.Racers.IndexOf(race.playerRacer) * 0.1f, results.Highlight.position.y, 4);
		};
		race.CinematicsStart.Skip();
		TestLevel.Run(0.2f);
		Assert.NotEqual(0, race.Racers.IndexOf(race.playerRacer));
		placed();
		DriveUntil(race.playerRacer, () => Globals.State == Globals.RaceState.Finished);
		TestLevel.Run(0.2f);
		Assert.Same(race.playerRacer, race.Racers[0]);
		placed();
	}

	class Counted : Powerup
	{
		public int Uses;
		public override void Activate() { Uses++; }
	}

	[Fact]
	public void PhoneTouchesSteerByOffsetAndThePowerupButtonTogglesUse()
	{
		RaceManager race = Gui.Race(Globals.Melon.Oscar, r => { });
		Host.SetPlatform(RuntimePlatform.Android, false);
		race.CinematicsStart.Skip();
		MelonRacer melon = race.playerRacer;
		Gui.Touch(new Vector2(256, 100));
		Host.Step(TestLevel.Frame);
		Assert.Equal(-0.6f * melon.MaxTurn, melon.Turn, 4);
		Assert.Equal(1f, melon.Forward);
		Gui.Touch(new Vector2(896, 300));
		Host.Step(TestLevel.Frame);
		Assert.Equal(0.9f * melon.MaxTurn, melon.Turn, 4);
		Gui.Touch(new Vector2(256, 100), new Vector2(896, 300));
		Host.Step(TestLevel.Frame);
		Assert.Equal(0f, melon.Turn);
		Gui.Touch(new Vector2(256, 500));
		Host.Step(TestLevel.Frame);
		Assert.Equal(0f, melon.Turn);

		GameObject held = new GameObject("Counted");
		held.SetActive(false);
		Counted powerup = held.AddComponent<Counted>();
		melon.PickUpPowerup(powerup);
		Vector3 button = race.PowerupButton.transform.position;
		Vector2 onButton = new Vector2(button.x * Screen.width + 8, button.y * Screen.height + 8);
		Gui.Touch(onButton);
		TestLevel.Run(0.5f);
		Host.SetTouches();
		TestLevel.Run(0.5f);
		int uses = powerup.Uses;
		Assert.InRange(uses, 55, 61);
		Gui.Touch(onButton);
		TestLevel.Run(0.5f);
		Assert.InRange(powerup.Uses, uses, uses + 2);
	}
}
