// Jobs #3-#6 in the example's race level; Gui builds and clicks GUI objects for the tests.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Gui;
using static RaceLevel;
using static TestLevel;
using static Xunit.Assert;

public static class Gui
{
	static int placed;

	// A GUI object with a blank texture (32 px square at 1024 wide) at a spot of its own.
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Make(name, parent);
		go.transform.position = new Vector3(0.05f + placed % 10 * 0.09f, 0.1f + placed++ / 10 % 8 * 0.1f, 0);
		go.AddComponent<GUITexture>().texture = Blank();
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// Hidden screens "Name:Button,Button ...", each handed to the owner's field NameScreen.
	public static void Screens(object owner, Transform parent, string screens)
	{
		foreach (string spec in screens.Split(' '))
		{
			string[] parts = (spec + ":").Split(':');
			GameObject go = Make(parts[0], parent);
			foreach (string b in parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries)) Add<Button>(b, go.transform);
			go.SetActive(false);
			owner.GetType().GetField(parts[0] + "Screen").SetValue(owner, go);
		}
	}

	public static void Only(object owner, GameObject shown)
	{
		foreach (FieldInfo f in owner.GetType().GetFields())
			if (f.Name.EndsWith("Screen") && f.GetValue(owner) is GameObject s && s)
				True(s.activeSelf == (s == shown), s.name);
	}

	// Gives the script's empty public fields of GUI types objects of their own, named as the field,
	// and its texture arrays blank textures.
	public static T Fill<T>(T script) where T : Component
	{
		foreach (FieldInfo f in script.GetType().GetFields())
		{
			Type t = f.FieldType;
			if (f.GetValue(script) != null && t != typeof(Texture2D[])) continue;
			f.SetValue(script, t == typeof(Texture2D) ? Blank()
				: t == typeof(Texture2D[]) ? Array.ConvertAll(new int[10], i => Blank())
				: t == typeof(Button) ? Add<Button>(f.Name, script.transform)
				: t == typeof(GUITexture) || t == typeof(Transform) ? Add<GUITexture>(f.Name, script.transform).GetComponent(t)
				: t == typeof(GameObject) ? Make(f.Name, script.transform)
				: t == typeof(TextWithShadow) ? Text(script.transform)
				: t == typeof(PolyMorpher) || t == typeof(MeshRenderer) ? Make(f.Name, script.transform).AddComponent(t)
				: null);
		}
		return script;
	}

	public static TextWithShadow Text(Transform parent)
	{
		TextWithShadow text = Add<GUIText>("Text", parent).gameObject.AddComponent<TextWithShadow>();
		text.childText = Add<GUIText>("Shadow", text.transform);
		return text;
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

	// The race level with what the test adds to the object given.
	public static RaceManager Race(Globals.Melon melon, Action<RaceManager, GameObject> add)
	{
		Globals.PlayerMelon = melon;
		Load(Name, delegate
		{
			GameObject go = Make("GUI", null);
			add(Build(), go);
			go.SetActive(true);
		});
		Host.RegisterLevel("Menu", delegate { });
		return GameObject.Find("RaceManager").GetComponent<RaceManager>();
	}

	// The screen point 8 px inside the object's corner.
	public static Vector2 On(Component at)
	{
		Vector3 p = at.transform.position;
		return new Vector2(p.x * Screen.width + 8, p.y * Screen.height + 8);
	}

	public static void Click(string button) { Click(GameObject.Find(button).transform); }

	public static void Click(Component at)
	{
		Host.MoveMouse(new Vector3(On(at).x, On(at).y, 0));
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
	static void DriveToLap(MelonRacer player, int lap)
	{
		True(RunUntil(() => { Drive(player); return player.CurrentLap == lap; }, 120));
		Run(0.6f);
	}

	// The digits shown, "mmsscc", are those of the time.
	static void Shows(int ms, RaceTime t)
	{
		string shown = string.Concat(Array.ConvertAll(new[] { t.M1, t.M2, t.S1, t.S2, t.L1, t.L2 }, g => Array.IndexOf(t.Numbers, g.texture)));
		Equal(string.Format("{0:00}{1:00}{2:00}", ms / 60000, ms / 1000 % 60, ms % 1000 / 10), shown);
	}

	[Fact]
	public void RacingHud()
	{
		PlayerRacingGUI hud = null;
		RaceManager race = Race(Globals.Melon.Spike, (r, go) =>
		{
			hud = Fill(go.AddComponent<PlayerRacingGUI>());
			hud.RaceManager = r;
			hud.PowerupButton = r.PowerupButton;
			hud.PowerupButton.enabled = false;
			go.AddComponent<MeshFilter>();
			hud.PowerupUsage = go.AddComponent<PowerupUsage>();
			hud.PowerupUsage.circle = go.AddComponent<BuildCircleMesh>();
			hud.PowerupUsage.enabled = false;
			(hud.PlayerTime = Fill(go.AddComponent<PlayerRaceTime>())).RaceManager = r;
		});
		MelonRacer player = race.playerRacer;
		race.CinematicsStart.Skip();
		Host.Step();
		Same(hud.PosNumbers[3], hud.PosNumIcon.texture);
		Same(hud.PosAbbrev[3], hud.PosAbbrevIcon.texture);

		Powerup powerup = null;
		foreach (string kind in "Boost Shield CarrotMissile.Carrot GlueBomb GatlingSeedGun.SeedGun SuperMelon TNT".Split(' '))
		{
			string[] names = (kind + "." + kind).Split('.');
			powerup = (Powerup)Make(kind, null).AddComponent(typeof(Powerup).Assembly.GetType(names[0]));
			powerup.MaxEnergy = 2;
			player.CurrentPowerup = null;
			player.PickUpPowerup(powerup);
			Same(typeof(PlayerRacingGUI).GetField(names[1] + "Icon").GetValue(hud), hud.PowerupIcon.texture);
		}
		True(hud.PowerupButton.enabled);
		powerup.Energy = 0.5f;
		Run(0.03f);
		Equal(135f, hud.PowerupUsage.circle.startAngle);
		Equal(20, hud.GetComponent<MeshFilter>().mesh.vertices.Length);
		powerup.Owner = player;
		powerup.Expire();
		Null(hud.PowerupIcon.texture);
		False(hud.PowerupButton.enabled);
		Equal(0f, hud.PowerupUsage.circle.endAngle);

		Shows(Mathf.RoundToInt((Time.time - race.RaceStartTime) * 1000), hud.PlayerTime);
		for (int lap = 1; lap <= race.NumberOfLaps + 1; lap++)
		{
			DriveToLap(player, lap);
			Same(hud.LapNumbersYellow[Math.Min(lap, race.NumberOfLaps) - 1], hud.LapNumIcon.texture);
		}
		Same(hud.PosNumbers[0], hud.PosNumIcon.texture);
		Same(hud.PosAbbrev[0], hud.PosAbbrevIcon.texture);
		Shows(race.FinishedRaceTimes[player], hud.PlayerTime);
	}

	[Fact]
	public void InRaceMenu()
	{
		GameGUI gui = null;
		Func<RaceManager> load = () => Race(Globals.Melon.Gary, (r, go) =>
		{
			gui = go.AddComponent<GameGUI>();
			gui.Initialize = true;
			gui.RaceManager = r;
			Screens(gui, go.transform, "Tutorial:SkipCinematicsButton Game:PauseButton Pause:ResumeButton,SettingsButton,HelpButton,QuitButton " +
				"Settings:BackToMenuButton Help:BackToMenuButton ConfirmQuit:YesQuitButton Loading " +
				"RaceResults:ToSubmitScoreButton SubmitScore:ToHighScoresButton HighScores:EndRaceButton");
			gui.TutorialScreen.SetActive(true);
			gui.HelpScreen.AddComponent<HelpCarousel>().Steps = new[] { go.transform };
			Fill(gui.HelpScreen.GetComponent<HelpCarousel>());
			SubmitScoreScreen submit = Fill(gui.SubmitScoreScreen.AddComponent<SubmitScoreScreen>());
			submit.RaceManager = r;
			(submit.PlayerTime = Fill(go.AddComponent<PlayerRaceTime>())).RaceManager = r;
			submit.HighScoresScreen = Fill(gui.HighScoresScreen.AddComponent<HighScoresScreen>());
		});
		RaceManager race = load();
		Click("SkipCinematicsButton");
		Equal(Globals.RaceState.Started, Globals.State);
		Only(gui, gui.GameScreen);
		Click("PauseButton");
		Only(gui, gui.PauseScreen);
		Equal(0.000001f, Time.timeScale);
		False(race.playerRacer.GetComponent<Player>().enabled || race.Racers.Exists(m => m.enabled));
		Click("SettingsButton");
		Only(gui, gui.SettingsScreen);
		Click("BackToMenuButton");
		Click("HelpButton");
		Only(gui, gui.HelpScreen);
		Click("BackToMenuButton");
		Click("ResumeButton");
		Only(gui, gui.GameScreen);
		Equal(1f, Time.timeScale);
		True(race.playerRacer.GetComponent<Player>().enabled);
		Click("PauseButton");
		Click("QuitButton");
		Only(gui, gui.ConfirmQuitScreen);
		Click("YesQuitButton");
		Equal("Menu", Host.LoadedLevel);
		Equal(1f, Time.timeScale);

		race = load();
		Click("SkipCinematicsButton");
		DriveToLap(race.playerRacer, race.NumberOfLaps + 1);
		Only(gui, gui.RaceResultsScreen);
		Click("ToSubmitScoreButton");
		Only(gui, gui.SubmitScoreScreen);
		Equal("Connecting...", gui.SubmitScoreScreen.GetComponent<SubmitScoreScreen>().ServerMessage.guiText.text);
		Click("ToHighScoresButton");
		Only(gui, gui.HighScoresScreen);
		Equal("Retrieving...", gui.HighScoresScreen.GetComponent<HighScoresScreen>().serverMessage.guiText.text);
		Click("EndRaceButton");
		Equal("Menu", Host.LoadedLevel);
	}

	[Fact]
	public void RaceResults()
	{
		RaceResultsScreen results = null;
		RaceManager race = Race(Globals.Melon.Spike, (r, go) =>
		{
			results = Fill(go.AddComponent<RaceResultsScreen>());
			results.RaceManager = r;
			results.Names = new Vector2[4];
			results.Times = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				results.Names[i] = new Vector2(0.3f, 0.7f - i * 0.1f);
				results.Times[i] = new Vector2(0.6f, 0.7f - i * 0.1f);
			}
		});
		Action<int> placed = row =>
		{
			Equal(row, race.Racers.IndexOf(race.playerRacer));
			for (int i = 0; i < 4; i++)
			{
				True(GameObject.Find(race.Racers[i].Name + "Name").transform.position == new Vector3(0.3f, 0.7f - i * 0.1f, 0));
				True(GameObject.Find(race.Racers[i].Name + "Time").transform.position == new Vector3(0.6f, 0.7f - i * 0.1f, 0));
			}
			Equal(0.66f - row * 0.1f, results.Highlight.position.y, 4);
		};
		race.CinematicsStart.Skip();
		Run(0.2f);
		placed(3);
		DriveToLap(race.playerRacer, race.NumberOfLaps + 1);
		placed(0);
	}

	class Counted : Powerup
	{
		public int Uses;
		public override void Activate() { Uses++; }
	}

	[Fact]
	public void PhoneControls()
	{
		RaceManager race = Race(Globals.Melon.Oscar, (r, go) => { });
		Host.SetPlatform(RuntimePlatform.Android, false);
		race.CinematicsStart.Skip();
		MelonRacer melon = race.playerRacer;
		Action<float, Vector2[]> steers = (turn, touches) =>
		{
			Touch(TouchPhase.Moved, touches);
			Host.Step();
			Equal(turn * melon.MaxTurn, melon.Turn, 4);
		};
		steers(-0.6f, new[] { new Vector2(256, 100) });
		steers(0.9f, new[] { new Vector2(896, 300) });
		steers(0, new[] { new Vector2(256, 100), new Vector2(896, 300) });
		steers(0, new[] { new Vector2(256, 500) });

		Counted powerup = new GameObject().AddComponent<Counted>();
		melon.PickUpPowerup(powerup);
		Touch(TouchPhase.Stationary, On(race.PowerupButton));
		Run(0.5f);
		Host.SetTouches();
		Run(0.5f);
		int uses = powerup.Uses;
		InRange(uses, 55, 61);
		Touch(TouchPhase.Began, On(race.PowerupButton));
		Run(0.5f);
		InRange(powerup.Uses, uses, uses + 2);
	}
}
