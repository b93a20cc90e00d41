// Jobs #3-#6 (HUD, in-race menu, results, phone controls) in the example's race level, and the helpers
// that build GUI objects for these tests and MenuTests/WidgetTests.
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public static class Gui
{
	static int placed;
	static ScoreServer server = new ScoreServer(0);

	// The game's posts go to the score server stand-in, set before any test makes a WWW.
	[ModuleInitializer]
	internal static void KeepPostsLocal()
	{
		server.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
	}

	// A GUI object with a blank texture (32 px square at 1024 wide) at a spot of its own.
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = RaceLevel.Make(name, parent);
		go.transform.position = new Vector3(0.05f + placed % 10 * 0.09f, 0.1f + placed++ / 10 % 8 * 0.1f, 0);
		go.AddComponent<GUITexture>().texture = RaceLevel.Blank();
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// A hidden screen of buttons.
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

	public static TextWithShadow Text(Transform parent)
	{
		GameObject go = RaceLevel.Make("Text", parent);
		go.AddComponent<GUIText>();
		TextWithShadow text = go.AddComponent<TextWithShadow>();
		text.childText = RaceLevel.Make("Shadow", go.transform).AddComponent<GUIText>();
		return text;
	}

	public static Texture2D[] Textures(int count)
	{
		return Array.ConvertAll(new int[count], i => RaceLevel.Blank());
	}

	public static void Load(string level, Action build)
	{
		Host.Reset();
		PauseManager.Instance.Reset();
		placed = 0;
		Host.RegisterLevel(level, build);
		Host.LoadLevel(level);
		Host.Step();
	}

	// The race level with what the test adds (built inactive, switched on by the test).
	public static RaceManager Race(Globals.Melon melon, Action<RaceManager, GameObject> add)
	{
		Globals.PlayerMelon = melon;
		Load(RaceLevel.Name, delegate
		{
			RaceManager race = RaceLevel.Build();
			GameObject go = RaceLevel.Make("Screen", null);
			add(race, go);
			go.SetActive(true);
		});
		Host.RegisterLevel("Menu", delegate { });
		return GameObject.Find("RaceManager").GetComponent<RaceManager>();
	}

	public static void Click(string button) { Click(GameObject.Find(button).transform); }

	// A click released 8 px inside the object's corner.
	public static void Click(Transform at)
	{
		Host.MoveMouse(new Vector3(at.position.x * Screen.width + 8, at.position.y * Screen.height + 8, 0));
		Host.MouseButton(0, false);
		Host.Step();
	}

	public static void Touch(TouchPhase phase, params Vector2[] points)
	{
		Host.SetTouches(Array.ConvertAll(points, p => new Touch { position = p, phase = phase }));
	}
}

public class RacingScreensTests
{
	static void DriveUntil(MelonRacer player, Func<bool> condition)
	{
		Assert.True(TestLevel.RunUntil(() => { RaceLevel.Drive(player); return condition(); }, 120));
	}

	static PlayerRaceTime Clock(Transform parent, RaceManager race)
	{
		PlayerRaceTime time = RaceLevel.Make("Time", parent).AddComponent<PlayerRaceTime>();
		time.RaceManager = race;
		time.Numbers = Gui.Textures(10);
		foreach (string digit in new[] { "M1", "M2", "S1", "S2", "L1", "L2" })
			typeof(RaceTime).GetField(digit).SetValue(time, Gui.Add<GUITexture>(digit, time.transform));
		return time;
	}

	// The six digit textures as "mmsscc", and the time in ms as they should show it.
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
		RaceManager race = Gui.Race(Globals.Melon.Spike, (r, go) =>
		{
			hud = go.AddComponent<PlayerRacingGUI>();
			hud.RaceManager = r;
			hud.PowerupButton = r.PowerupButton;
			foreach (FieldInfo f in typeof(PlayerRacingGUI).GetFields())
				if (f.FieldType == typeof(Texture2D)) f.SetValue(hud, RaceLevel.Blank());
				else if (f.FieldType == typeof(Texture2D[])) f.SetValue(hud, Gui.Textures(10));
				else if (f.FieldType == typeof(GUITexture)) f.SetValue(hud, Gui.Add<GUITexture>(f.Name, go.transform));
			GameObject ring = RaceLevel.Make("Ring", go.transform);
			ring.AddComponent<MeshFilter>();
			hud.PowerupUsage = ring.AddComponent<PowerupUsage>();
			hud.PowerupUsage.circle = ring.AddComponent<BuildCircleMesh>();
			hud.PowerupUsage.enabled = false;
			hud.PlayerTime = Clock(go.transform, r);
		});
		MelonRacer player = race.playerRacer;
		race.CinematicsStart.Skip();
		Host.Step();
		Assert.Equal(3, race.Racers.IndexOf(player));
		Assert.Same(hud.PosNumbers[3], hud.PosNumIcon.texture);
		Assert.Same(hud.PosAbbrev[3], hud.PosAbbrevIcon.texture);

		foreach (string kind in "Boost Shield TNT CarrotMissile.Carrot GlueBomb GatlingSeedGun.SeedGun SuperMelon".Split(' '))
		{
			string[] names = (kind + "." + kind).Split('.');
			GameObject held = new GameObject();
			held.SetActive(false);
			player.CurrentPowerup = null;
			player.PickUpPowerup((Powerup)held.AddComponent(typeof(Powerup).Assembly.GetType(names[0])));
			Assert.Same(typeof(PlayerRacingGUI).GetField(names[1] + "Icon").GetValue(hud), hud.PowerupIcon.texture);
		}

		// Picked up on the track: the ring follows its Energy; expiry clears icon, button and ring.
		player.CurrentPowerup = null;
		hud.PowerupButton.enabled = false;
		GameObject box = new GameObject();
		box.transform.position = player.transform.position;
		box.AddComponent<BoxCollider>().isTrigger = true;
		Powerup powerup = box.AddComponent<Powerup>();
		powerup.MaxEnergy = 2;
		Host.Step();
		Assert.True(hud.PowerupButton.enabled);
		Assert.Equal(360f, hud.PowerupUsage.circle.endAngle);
		powerup.Energy = 0.5f;
		TestLevel.Run(0.03f);
		Assert.Equal(135f, hud.PowerupUsage.circle.startAngle);
		Assert.Equal(225f, hud.PowerupUsage.circle.endAngle);
		Assert.Equal(20, hud.PowerupUsage.GetComponent<MeshFilter>().mesh.vertices.Length);
		powerup.Expire();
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
	public void TheInRaceMenuPausesSwitchesScreensAndLeavesForTheMenu()
	{
		GameGUI gui = null;
		Func<RaceManager> load = () => Gui.Race(Globals.Melon.Gary, (r, go) =>
		{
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
			help.Steps = new[] { t };
			help.PrevButton = Gui.Part<Button>(gui.HelpScreen, "PrevButton");
			help.NextButton = Gui.Part<Button>(gui.HelpScreen, "NextButton");
			gui.ConfirmQuitScreen = Gui.Panel("ConfirmQuitScreen", t, "YesQuitButton", "NoQuitButton");
			gui.LoadingScreen = Gui.Panel("LoadingScreen", t);
			gui.RaceResultsScreen = Gui.Panel("RaceResultsScreen", t, "ToSubmitScoreButton");
			gui.SubmitScoreScreen = Gui.Panel("SubmitScoreScreen", t, "ToHighScoresButton", "SubmitButton");
			SubmitScoreScreen submit = gui.SubmitScoreScreen.AddComponent<SubmitScoreScreen>();
			submit.RaceManager = r;
			submit.PlayerTime = Clock(t, r);
			submit.ServerMessage = Gui.Text(t);
			submit.entryForm = RaceLevel.Make("Form", t);
			submit.submitButton = Gui.Part<Button>(gui.SubmitScoreScreen, "SubmitButton");
			gui.HighScoresScreen = Gui.Panel("HighScoresScreen", t, "EndRaceButton", "SeeAllButton");
			HighScoresScreen scores = submit.HighScoresScreen = gui.HighScoresScreen.AddComponent<HighScoresScreen>();
			scores.serverMessage = Gui.Text(t);
			scores.scoresList = scores.highlight = RaceLevel.Make("List", t).transform;
			scores.seeAllScoresButton = Gui.Part<Button>(gui.HighScoresScreen, "SeeAllButton");
		});
		RaceManager race = load();
		Gui.Click("SkipCinematicsButton");
		Assert.Equal(Globals.RaceState.Started, Globals.State);
		Assert.False(gui.TutorialScreen.activeSelf);
		Assert.True(gui.GameScreen.activeSelf);

		Gui.Click("PauseButton");
		Assert.True(gui.PauseScreen.activeSelf);
		Assert.False(gui.GameScreen.activeSelf);
		Assert.Equal(0.000001f, Time.timeScale);
		Assert.False(race.playerRacer.GetComponent<Player>().enabled);
		Assert.False(race.Racers[3].GetComponent<CharacterMotor>().enabled);
		Gui.Click("SettingsButton");
		Assert.True(gui.SettingsScreen.activeSelf);
		Gui.Click("BackToMenuButton");
		Gui.Click("HelpButton");
		Assert.True(gui.HelpScreen.activeSelf);
		Assert.False(gui.HelpScreen.GetComponent<HelpCarousel>().NextButton.gameObject.activeSelf);
		Gui.Click("BackToMenuButton");
		Gui.Click("ResumeButton");
		Assert.True(gui.GameScreen.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(race.playerRacer.GetComponent<Player>().enabled);

		Gui.Click("PauseButton");
		Gui.Click("QuitButton");
		Assert.True(gui.ConfirmQuitScreen.activeSelf);
		Gui.Click("NoQuitButton");
		Gui.Click("QuitButton");
		Gui.Click("YesQuitButton");
		Assert.Equal("Menu", Host.LoadedLevel);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Globals.RaceState.Init, Globals.State);

		race = load();
		Gui.Click("SkipCinematicsButton");
		DriveUntil(race.playerRacer, () => Globals.State == Globals.RaceState.Finished);
		Assert.True(gui.RaceResultsScreen.activeSelf);
		Gui.Click("ToSubmitScoreButton");
		Assert.True(gui.SubmitScoreScreen.activeSelf);
		Assert.Equal("Connecting...", gui.SubmitScoreScreen.GetComponent<SubmitScoreScreen>().ServerMessage.guiText.text);
		Gui.Click("ToHighScoresButton");
		Assert.True(gui.HighScoresScreen.activeSelf);
		Assert.Equal("Retrieving...", gui.HighScoresScreen.GetComponent<HighScoresScreen>().serverMessage.guiText.text);
		Gui.Click("EndRaceButton");
		Assert.True(gui.LoadingScreen.activeSelf);
		Assert.Equal("Menu", Host.LoadedLevel);
	}

	[Fact]
	public void TheResultsListRacersInRaceOrderWithThePlayerHighlighted()
	{
		RaceResultsScreen results = null;
		Func<string, Component> part = name => (Component)typeof(RaceResultsScreen).GetField(name).GetValue(results);
		RaceManager race = Gui.Race(Globals.Melon.Spike, (r, go) =>
		{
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
		});
		Action placed = delegate
		{
			TestLevel.Run(0.2f);
			for (int i = 0; i < 4; i++)
			{
				Assert.True(part(race.Racers[i].Name + "Name").transform.position == new Vector3(0.3f, 0.7f - i * 0.1f, 0));
				Assert.True(part(race.Racers[i].Name + "Time").transform.position == new Vector3(0.6f, 0.7f - i * 0.1f, 0));
			}
			Assert.Equal(0.66f - race.Racers.IndexOf(race.playerRacer) * 0.1f, results.Highlight.position.y, 4);
		};
		race.CinematicsStart.Skip();
		placed();
		Assert.Equal(3, race.Racers.IndexOf(race.playerRacer));
		DriveUntil(race.playerRacer, () => Globals.State == Globals.RaceState.Finished);
		placed();
		Assert.Same(race.playerRacer, race.Racers[0]);
	}

	class Counted : Powerup
	{
		public int Uses;
		public override void Activate() { Uses++; }
	}

	[Fact]
	public void PhoneTouchesSteerByOffsetAndThePowerupButtonTogglesUse()
	{
		RaceManager race = Gui.Race(Globals.Melon.Oscar, (r, go) => { });
		Host.SetPlatform(RuntimePlatform.Android, false);
		race.CinematicsStart.Skip();
		MelonRacer melon = race.playerRacer;
		Action<float, Vector2[]> steers = (turn, touches) =>
		{
			Gui.Touch(TouchPhase.Moved, touches);
			Host.Step();
			Assert.Equal(turn * melon.MaxTurn, melon.Turn, 4);
		};
		steers(-0.6f, new[] { new Vector2(256, 100) });
		steers(0.9f, new[] { new Vector2(896, 300) });
		steers(0, new[] { new Vector2(256, 100), new Vector2(896, 300) });
		steers(0, new[] { new Vector2(256, 500) });
		Assert.Equal(1f, melon.Forward);

		GameObject held = new GameObject();
		held.SetActive(false);
		Counted powerup = held.AddComponent<Counted>();
		melon.PickUpPowerup(powerup);
		Vector3 at = race.PowerupButton.transform.position;
		Vector2 button = new Vector2(at.x * Screen.width + 8, at.y * Screen.height + 8);
		Gui.Touch(TouchPhase.Stationary, button);
		TestLevel.Run(0.5f);
		Host.SetTouches();
		TestLevel.Run(0.5f);
		int uses = powerup.Uses;
		Assert.InRange(uses, 55, 61);
		Gui.Touch(TouchPhase.Began, button);
		TestLevel.Run(0.5f);
		Assert.InRange(powerup.Uses, uses, uses + 2);
	}
}
