// The online jobs (#12-#16): each test starts its own score server stand-in in process on a free port
// and points the game's fixed score-server address at it through HttpClient.DefaultProxy.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes one instance per test, so each test builds its own server in the constructor and
/// stops it in Dispose.
/// </summary>
public class OnlineTests : IDisposable
{
	readonly ScoreServer server = new ScoreServer(0);

	public OnlineTests()
	{
		Host.Reset();
		server.Start();
		TestLevel.PointAt(server);
	}

	/// <summary>
	/// Points the game back at TestLevel.Server so that later tests do not reach this closed port.
	/// </summary>
	public void Dispose()
	{
		server.Dispose();
		TestLevel.PointAt(TestLevel.Server);
	}

	// Runs frames, giving the posts real time, until the condition holds, the game seconds pass or 10 s
	// of real time do.
	static bool Until(Func<bool> done, float seconds = 1000)
	{
		DateTime late = DateTime.Now.AddSeconds(10);
		// Sleeping 2 ms each frame gives the background HTTP tasks real time to finish, and both
		// limits stop tests whose condition never comes; the final done() tells which case ended
		// the loop.
		for (float end = Time.time + seconds; !done() && Time.time < end && DateTime.Now < late; Thread.Sleep(2)) Host.Step(TestLevel.Frame);
		return done();
	}

	static string Text(TextWithShadow t) { return t.guiText.text; }

	static TextWithShadow MakeText(GameObject parent, string name)
	{
		GameObject go = RaceLevel.Make(name, parent.transform);
		go.AddComponent<GUIText>();
		TextWithShadow t = go.AddComponent<TextWithShadow>();
		t.childText = RaceLevel.Make("Shadow", go.transform).AddComponent<GUIText>();
		return t;
	}

	static GUITexture Digit(RaceTime t) { return RaceLevel.Make("Digit", t.transform).AddComponent<GUITexture>(); }

	static T MakeTime<T>(GameObject parent, string name) where T : RaceTime
	{
		T t = RaceLevel.Make(name, parent.transform).AddComponent<T>();
		// Ten distinct blank textures; a digit's value is its index in Numbers, which Shown reads
		// back.
		t.Numbers = Enumerable.Range(0, 10).Select(i => RaceLevel.Blank()).ToArray();
		t.M1 = Digit(t); t.M2 = Digit(t); t.S1 = Digit(t); t.S2 = Digit(t); t.L1 = Digit(t); t.L2 = Digit(t);
		return t;
	}

	// The digits shown, read back from the number textures.
	static string Shown(RaceTime t)
	{
		// A texture missing from Numbers reads as -1; 83456 ms is expected to show as 012345: 01
		// minutes, 23 seconds and 45 hundredths.
		return string.Concat(new[] { t.M1, t.M2, t.S1, t.S2, t.L1, t.L2 }.Select(g => Array.IndexOf(t.Numbers, g.texture)));
	}

	static Button MakeButton(GameObject parent, string name)
	{
		GameObject go = RaceLevel.Make(name, parent.transform);
		go.transform.position = new Vector3(0.5f, 0.1f, 0);
		go.AddComponent<GUITexture>().texture = RaceLevel.Blank();
		return go.AddComponent<Button>();
	}

	static void Click(Button b)
	{
		// Points 4 px inside the spot where MakeButton places every button, (0.5, 0.1) of the
		// screen, and releases the left button for one frame.
		Host.MoveMouse(new Vector3(Screen.width * 0.5f + 4, Screen.height * 0.1f + 4, 0));
		Host.MouseButton(0, false);
		Host.Step(TestLevel.Frame);
	}

	static HighScoresScreen MakeHighScores(GameObject screen)
	{
		HighScoresScreen hs = screen.AddComponent<HighScoresScreen>();
		hs.serverMessage = MakeText(screen, "ServerMessage");
		hs.scoresList = RaceLevel.Make("ScoresList", screen.transform).transform;
		// Ten rows, each with a Name text and a Time display that the tests later find by those
		// names; the list, the highlight and the see-all button all start hidden.
		for (int i = 0; i < 10; i++)
		{
			GameObject row = RaceLevel.Make("Row" + i, hs.scoresList);
			MakeText(row, "Name");
			MakeTime<RaceTime>(row, "Time");
		}
		hs.scoresList.gameObject.SetActive(false);
		hs.highlight = RaceLevel.Make("Highlight", screen.transform).transform;
		hs.highlight.gameObject.SetActive(false);
		hs.seeAllScoresButton = MakeButton(screen, "SeeAllButton");
		hs.seeAllScoresButton.gameObject.SetActive(false);
		return hs;
	}

	// The in-race GUI as the game lays it out: GameGUI over its screens, the submit-score screen shown
	// and given a finished race of 1:23.45.
	static SubmitScoreScreen MakeSubmitScore()
	{
		GameObject root = RaceLevel.Make("GameGUI", null);
		GameGUI gui = root.AddComponent<GameGUI>();
		gui.Initialize = true;
		foreach (string name in new[] { "GameScreen", "PauseScreen", "HelpScreen", "SettingsScreen", "ConfirmQuitScreen",
			"LoadingScreen", "RaceResultsScreen", "SubmitScoreScreen", "HighScoresScreen" })
		{
			GameObject s = RaceLevel.Make(name, root.transform);
			s.SetActive(name == "SubmitScoreScreen");
			// Each name must match a public GameGUI field, because GetField otherwise returns null
			// and SetValue throws; only the submit screen starts active.
			typeof(GameGUI).GetField(name).SetValue(gui, s);
		}
		GameObject screen = gui.SubmitScoreScreen;
		SubmitScoreScreen submit = screen.AddComponent<SubmitScoreScreen>();
		submit.RaceManager = RaceLevel.Make("RaceManager", null).AddComponent<RaceManager>();
		submit.RaceManager.playerRacer = RaceLevel.Make("Melonie", null).AddComponent<MelonRacer>();
		submit.RaceManager.FinishedRaceTimes[submit.RaceManager.playerRacer] = 83456;
		submit.PlayerTime = MakeTime<PlayerRaceTime>(screen, "PlayerTime");
		submit.PlayerTime.RaceManager = submit.RaceManager;
		submit.ServerMessage = MakeText(screen, "ServerMessage");
		submit.entryForm = RaceLevel.Make("EntryForm", screen.transform);
		submit.submitButton = MakeButton(submit.entryForm, "SubmitButton");
		submit.entryForm.SetActive(false);
		submit.HighScoresScreen = MakeHighScores(gui.HighScoresScreen);
		root.SetActive(true);
		// One frame lets the GUI's components start before the test acts on them.
		Host.Step(TestLevel.Frame);
		return submit;
	}

	[Fact]
	public void SubmittedScoreComesBackInTheHighScoresWithThePlayersRowHighlighted()
	{
		Globals.PlayerMelon = Globals.Melon.Melonie;
		Globals.CurrentLevel = Globals.Level.City;
		SubmitScoreScreen submit = MakeSubmitScore();
		HighScoresScreen hs = submit.HighScoresScreen;

		submit.Activate();
		Assert.Equal("Connecting...", Text(submit.ServerMessage));
		// The entry form is expected only after the server answers the ping sent on activation.
		Assert.True(Until(() => submit.entryForm.activeSelf), "the ping is answered and the entry form shown");
		Assert.Equal("", Text(submit.ServerMessage));
		Assert.Equal("012345", Shown(submit.PlayerTime));

		Click(submit.submitButton);
		// Clicked before any name is entered, the form is expected to stay up.
		Assert.True(submit.entryForm.activeSelf, "submit is disabled while the name is empty");
		Host.EnterGUI("playerNameTextField", "Mel!on_ Racer 2000");
		Host.Step(TestLevel.Frame);
		// In this input, letters, the underscore and spaces are kept, while the '!' and the digits
		// are expected to be gone.
		Assert.Equal("Melon_ Racer ", submit.playerNameInput);

		Click(submit.submitButton);
		Assert.Equal("Submitting...", Text(submit.ServerMessage));
		Assert.True(Until(() => hs.highlight.gameObject.activeSelf), "the high scores come back with the player's row highlighted");
		ScoreEntry kept = Assert.Single(server.Scores);
		// The stored entry joins name, time in ms, melon, level and site, with Melonie and City
		// expected as 3 and 2.
		Assert.Equal("Melon_ Racer |83456|3|2|0", string.Join("|", kept.Name, kept.Time, kept.Melon, kept.Level, kept.Site));
		Assert.False(submit.gameObject.activeSelf);
		// The highlight is expected under row 0, since the player's score is the only one.
		Assert.Same(hs.scoresList.GetChild(0), hs.highlight.parent);
	}

	[Fact]
	public void WithNoServerReachableTheScreensSaySorry()
	{
		// Closing the server before anything is built makes every request fail.
		server.Dispose();
		SubmitScoreScreen submit = MakeSubmitScore();
		HighScoresScreen hs = submit.HighScoresScreen;
		hs.gameObject.SetActive(true);
		submit.Activate();
		hs.Activate();

		Assert.True(Until(() => Text(submit.ServerMessage) != "Connecting..." && Text(hs.serverMessage) != "Retrieving..."));
		Assert.Equal("Sorry, we can't connect :(", Text(submit.ServerMessage));
		Assert.Equal("Sorry, we can't connect :(", Text(hs.serverMessage));
		Assert.False(submit.entryForm.activeSelf);
		Assert.False(hs.scoresList.gameObject.activeSelf);
	}

	[Fact]
	public void HighScoresListTheLevelsFastestTenAndSeeAllOpensTheScoreboard()
	{
		Globals.CurrentLevel = Globals.Level.City;
		for (int i = 0; i < 11; i++)
		{
			// Times run from 70000 down to 59900 in steps of 1010, so P10 is fastest and P0 is
			// left out of the ten; the level-1 entry is the fastest of all but must not appear.
			server.Add(new ScoreEntry { Name = "P" + i, Time = 70000 - i * 1010, Level = 2 });
		}
		server.Add(new ScoreEntry { Name = "OtherLevel", Time = 1000, Level = 1 });
		GameObject screen = RaceLevel.Make("HighScoresScreen", null);
		HighScoresScreen hs = MakeHighScores(screen);
		screen.SetActive(true);

		hs.Activate();
		Assert.Equal("Retrieving...", Text(hs.serverMessage));
		Assert.True(Until(() => hs.scoresList.gameObject.activeSelf));
		Host.Step(TestLevel.Frame);
		Assert.Equal("", Text(hs.serverMessage));
		for (int i = 0; i < 10; i++)
		{
			Assert.Equal("P" + (10 - i), Text(hs.scoresList.GetChild(i).FindChild("Name").GetComponent<TextWithShadow>()));
		}
		// 59900 ms shows as 00 59 90.
		Assert.Equal("005990", Shown(hs.scoresList.GetChild(0).FindChild("Time").GetComponent<RaceTime>()));
		Assert.False(hs.highlight.gameObject.activeSelf);

		Click(hs.seeAllScoresButton);
		// See all is expected to open the scoreboard page through a single window.open call.
		Assert.StartsWith("ExternalEval: window.open('" + ServerMessenger.ScoreBoardAddress, Host.PageCalls.Single());
	}

	[Fact]
	public void OneSessionLogsGameStartOnceTheLevelLoadAndTheRaceWithThePlayersTime()
	{
		// Connected is static; clearing it makes this session log game start as a fresh one.
		ServerMessenger.Connected = false;	// the game starts afresh
		Globals.CurrentLevel = Globals.Level.Farm;
		RaceManager race = TestLevel.StartRace(Globals.Melon.Gary);
		string session = ServerMessenger.SessionGUID;
		Assert.Equal(32, session.Length);
		// The first log comes from a background post, so real time is awaited; the 200 ms pause
		// lets any extra early log arrive before Single checks that there is only one.
		Assert.True(SpinWait.SpinUntil(() => server.Logs.Count > 0, 5000));
		Thread.Sleep(200);
		Assert.Equal("2", Assert.Single(server.Logs)["event"]);
		Assert.True(Until(() => server.Logs.Count == 2), "game start is logged a second after");
		Assert.True(Time.time >= 1);

		Assert.True(TestLevel.RunUntil(() => { RaceLevel.Drive(race.playerRacer); return Globals.State == Globals.RaceState.Finished; }, 120));
		Assert.True(Until(() => server.Logs.Count == 3));
		TestLevel.LoadRace(Globals.Melon.Gary);
		Assert.True(Until(() => server.Logs.Count == 4));
		// A further 1.5 game seconds plus real time shows that reloading the race does not log
		// game start again.
		Until(() => false, 1.5f);
		Thread.Sleep(300);

		var logs = server.Logs;
		// Expected order: 2 when the level loads, 1 for game start, 3 for the finished race and 2
		// again for the reload.
		Assert.Equal("2 1 3 2", string.Join(" ", logs.Select(l => l["event"])));
		Assert.All(logs, l => Assert.Equal(session, l["session"]));
		Assert.Equal(Game.Version, logs[1]["data3"]);
		Assert.Equal("1 2", logs[0]["data1"] + " " + logs[0]["data2"]);
		Assert.Equal("1 2 " + race.FinishedRaceTimes[race.playerRacer], logs[2]["data1"] + " " + logs[2]["data2"] + " " + logs[2]["data3"]);
	}

	[Theory]
	[InlineData("http://copycat.example/melon-site.example/", "game.unity3d", true, true, 0)]	// page outside the site
	[InlineData("http://www.melon-site.example/play/", "http://copycat.example/game.unity3d", true, true, 0)]	// src a URL elsewhere
	[InlineData("http://www.melon-site.example/play/", "game.unity3d", false, true, 5)]	// no WoogliePong within 5 s
	[InlineData("http://melon-site.example/play/", "game.unity3d", true, false, 0)]	// failed genuine check
	[InlineData("http://melon-site.example/play/", "game.unity3d", true, true, -1)]	// on the site: nothing happens
	public void SiteLockReportsOpensTheGamesPageAndLoadsUnauthorized(string page, string src, bool pong, bool genuine, float after)
	{
		Host.SetPlatform(RuntimePlatform.WindowsWebPlayer, true);
		Host.SetPage(page, src);
		Host.SetGenuine(true, genuine);
		GameObject go = RaceLevel.Make("SecurityCheck", null);
		SecurityCheck check = go.AddComponent<SecurityCheck>();
		check.enforce = true;
		check.profiles = new[] { new SecurityCheck.SecurityProfile { gameUrl = "http://www.melon-site.example/game", siteName = "melon-site.example", wooglieCheck = true } };
		go.SetActive(true);
		Host.Step(TestLevel.Frame);
		Assert.Equal("ExternalEval: HelloWooglie();", Host.PageCalls[0]);
		if (pong) go.SendMessage("WoogliePong", "hello");
		// Runs until just before after; for 0 or -1 that limit has already passed, so no frame
		// runs.
		Until(() => false, after - 0.1f);
		Assert.Null(Host.LoadedLevel);

		// With nothing expected, 7 game seconds pass without a load, more than the 5 s case needs.
		bool unauthorized = Until(() => Host.LoadedLevel == "Unauthorized", after >= 0 ? 1000 : 7);
		Assert.Equal(after >= 0, unauthorized);
		Assert.Equal(after >= 0 ? 1 : 0, server.PiracyReports.Count);
		if (unauthorized)
		{
			// The report carries the page and src given to Host.SetPage, and the game's page is
			// the last one opened.
			Assert.Equal(page + " " + src, server.PiracyReports[0].FromUrl + " " + server.PiracyReports[0].FromSrc);
			Assert.Equal("OpenURL: http://www.melon-site.example/game", Host.PageCalls.Last());
		}
		else Assert.Single(Host.PageCalls);
	}

	[Fact]
	public void StatisticsGoToKongregateOnceThePageHasLoadedItsApi()
	{
		// The static flag is cleared so the API counts as not loaded, and it is cleared again in
		// finally for later tests.
		Statistics.Kongregate = false;	// the game starts afresh
		GameObject go = RaceLevel.Make("Game", null);
		go.AddComponent<Game>();
		go.SetActive(true);
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		// Console output is captured because each stat is also written there.
		Console.SetOut(log);
		try
		{
			Host.Step(TestLevel.Frame);
			Assert.Contains("kongregateUnitySupport.initAPI('Game', 'OnKongregateAPILoaded')", Host.PageCalls.Single());
			// Before the API has loaded, a stat is only written to the console and not sent to the
			// page.
			Statistics.Submit(Statistics.StatType.TNTUsed);
			Assert.Single(Host.PageCalls);

			// Two load messages are expected to send Loaded only once.
			GameObject.Find("Game").SendMessage("OnKongregateAPILoaded", "user");
			GameObject.Find("Game").SendMessage("OnKongregateAPILoaded", "user");
			Statistics.Submit(Statistics.StatType.BoostUsed, "2");
			Assert.Equal(new[] { "ExternalCall: kongregate.stats.submit(Loaded, 1)", "ExternalCall: kongregate.stats.submit(BoostUsed, 2)" },
				Host.PageCalls.Skip(1));
		}
		finally
		{
			// Restores the console even when an assertion above has thrown.
			Console.SetOut(stdout);
			Statistics.Kongregate = false;
		}
		Assert.Contains("Stat: TNTUsed | Value: 1", log.ToString());
		Assert.Contains("Stat: Loaded | Value: 1", log.ToString());
		Assert.Contains("Stat: BoostUsed | Value: 2", log.ToString());
	}
}
