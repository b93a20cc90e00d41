// Jobs #7-#10: the main menu, the melon select, the help pages and the settings, in a menu level built
// with the objects their scripts look up or are given.
using UnityEngine;
using Xunit;

public class MenuTests
{
	const float KnobMax = 512 + 16, KnobRange = 256 * 0.87f;

	static GameObject Melon(Globals.Melon kind, Transform parent)
	{
		GameObject go = RaceLevel.Make(kind.ToString(), parent);
		go.AddComponent<AudioSource>().clip = new AudioClip(kind + "Voice", 10);
		FaceMorph face = go.AddComponent<FaceMorph>();
		face.sequence = kind;
		face.morpher = face.melonieMouth = face.garyMouth = face.garyDrool = RaceLevel.Make("Mouth", go.transform).AddComponent<PolyMorpher>();
		face.melonieLips = RaceLevel.Make("Lips", go.transform).AddComponent<PolyMorpher>();
		face.melonieBlinkingEye = face.garyEyeLids = go.AddComponent<MeshRenderer>();
		return go;
	}

	static Slider Slider(string kind, Transform parent, float y)
	{
		Slider slider = Gui.Add<Slider>(kind + "Slider", parent);
		slider.guiTexture.texture = new Texture2D(512, 32);
		slider.ValueType = kind;
		slider.Knob = RaceLevel.Make("Knob", slider.transform);
		slider.Knob.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 32, 32);
		slider.Knob.transform.position = new Vector3(0.5f, y, 0);
		return slider;
	}

	static MenuGUI Menu()
	{
		MenuGUI menu = null;
		Gui.Load("Menu", delegate
		{
			GameObject go = RaceLevel.Make("Menu", null);
			Transform t = go.transform;
			menu = go.AddComponent<MenuGUI>();
			menu.Initialize = true;
			menu.MainScreen = Gui.Panel("MainScreen", t, "StartButton", "SettingsButton", "HelpButton", "NextLevelButton", "PrevLevelButton");
			menu.MainScreen.SetActive(true);
			menu.LevelOptions = new[] { RaceLevel.Make("LevelOption_Farm", menu.MainScreen.transform), RaceLevel.Make("LevelOption_City", menu.MainScreen.transform) };

			menu.HelpScreen = Gui.Panel("HelpScreen", t, "PrevButton", "NextButton", "BackToMenuButton");
			HelpCarousel help = menu.HelpScreen.AddComponent<HelpCarousel>();
			help.Steps = new Transform[3];
			for (int i = 0; i < 3; i++) help.Steps[i] = RaceLevel.Make("Step" + i, menu.HelpScreen.transform).transform;
			help.PrevButton = Gui.Part<Button>(menu.HelpScreen, "PrevButton");
			help.NextButton = Gui.Part<Button>(menu.HelpScreen, "NextButton");

			menu.SettingsScreen = Gui.Panel("SettingsScreen", t, "BackToMenuButton");
			menu.SettingsScreen.AddComponent<SettingsScreen>();
			Transform steering = RaceLevel.Make("Steering", menu.SettingsScreen.transform).transform;
			foreach (string option in new[] { "Tilt", "Buttons" })
			{
				RadioButton radio = Gui.Add<RadioButton>(option + "SteeringOption", steering);
				radio.ValueType = "Steering";
				radio.Value = option == "Tilt" ? "Tilting" : "Buttons";
				radio.CheckedTexture = RaceLevel.Blank();
				radio.UncheckedTexture = RaceLevel.Blank();
			}
			Slider("MusicVolume", menu.SettingsScreen.transform, 0.2f);
			Slider("SoundVolume", menu.SettingsScreen.transform, 0.3f);
			Slider("SteeringSensitivity", menu.SettingsScreen.transform, 0.4f);

			menu.MelonSelectScreen = Gui.Panel("MelonSelectScreen", t, "PrevButton", "NextButton", "ChooseMelonButton", "BackToLevelSelectButton");
			MelonSelectCarousel carousel = menu.MelonSelectScreen.AddComponent<MelonSelectCarousel>();
			carousel.Melons = new GameObject[4];
			carousel.MelonStats = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				carousel.Melons[i] = Melon((Globals.Melon)(i + 1), menu.MelonSelectScreen.transform);
				carousel.MelonStats[i] = RaceLevel.Make("Stats" + i, menu.MelonSelectScreen.transform);
			}
			carousel.NextButton = Gui.Part<Button>(menu.MelonSelectScreen, "NextButton");
			carousel.PrevButton = Gui.Part<Button>(menu.MelonSelectScreen, "PrevButton");
			carousel.originalMelonPos = new Vector3(0, 0, 5);
			carousel.rollSound = new AudioClip("Roll", 1);

			menu.LoadingScreen = Gui.Panel("LoadingScreen", t);
			menu.LoadingPercent = RaceLevel.Make("Percent", menu.LoadingScreen.transform).AddComponent<GUIText>();
			RaceLevel.Make("Footer_Version", t).AddComponent<GUIText>();
			GameObject music = RaceLevel.Make("Music", t);
			music.AddComponent<AudioSource>();
			music.AddComponent<Music>();
			go.SetActive(true);
		});
		return menu;
	}

	[Fact]
	public void TheMainMenuSwitchesScreensAndLevelsAndLoadsTheChosenLevel()
	{
		Globals.CurrentLevel = Globals.Level.Farm;
		MenuGUI menu = Menu();
		Assert.Equal("Version " + Game.Version, GameObject.Find("Footer_Version").guiText.text);
		Gui.Click("NextLevelButton");
		Assert.Equal(Globals.Level.City, Globals.CurrentLevel);
		Assert.True(menu.LevelOptions[1].activeSelf);
		Assert.False(menu.LevelOptions[0].activeSelf);
		Gui.Click("PrevLevelButton");
		Assert.Equal(Globals.Level.Farm, Globals.CurrentLevel);
		Assert.True(menu.LevelOptions[0].activeSelf);
		Gui.Click("SettingsButton");
		Assert.True(menu.SettingsScreen.activeSelf);
		Assert.False(menu.MainScreen.activeSelf);
		Gui.Click("BackToMenuButton");
		Gui.Click("HelpButton");
		Assert.True(menu.HelpScreen.activeSelf);
		Gui.Click("BackToMenuButton");
		Assert.True(menu.MainScreen.activeSelf);
		Gui.Click("StartButton");
		Assert.True(menu.MelonSelectScreen.activeSelf);
		Gui.Click("BackToLevelSelectButton");
		Gui.Click("NextLevelButton");
		Gui.Click("StartButton");
		Host.RegisterLevel("City", delegate { });
		Gui.Click("ChooseMelonButton");
		Assert.Equal("City", Host.LoadedLevel);

		// The web player streams the level in, showing how much has come.
		Globals.CurrentLevel = Globals.Level.Farm;
		menu = Menu();
		Host.SetPlatform(RuntimePlatform.WindowsWebPlayer, true);
		Host.RegisterLevel("Farm", delegate { });
		Host.SetStreamProgress(0.425f);
		Gui.Click("StartButton");
		Gui.Click("ChooseMelonButton");
		Assert.True(menu.LoadingScreen.activeSelf);
		Assert.Contains("42.5", menu.LoadingPercent.text);
		Host.SetStreamProgress(1);
		TestLevel.Run(0.2f);
		Assert.Equal("Farm", Host.LoadedLevel);
	}

	[Fact]
	public void TheMelonSelectWrapsRollsTheMelonInAndShowsItsFaceAndStats()
	{
		MenuGUI menu = Menu();
		MelonSelectCarousel carousel = menu.MelonSelectScreen.GetComponent<MelonSelectCarousel>();
		GameObject oscar = carousel.Melons[0], spike = carousel.Melons[3];
		Gui.Click("StartButton");
		Assert.Equal(Globals.Melon.Oscar, Globals.PlayerMelon);
		TestLevel.Run(1.5f);
		Gui.Click("PrevButton");
		Assert.Equal(Globals.Melon.Spike, Globals.PlayerMelon);
		Assert.True(spike.activeSelf);
		Assert.False(carousel.MelonStats[0].activeSelf);
		Gui.Click("NextButton");
		Assert.Equal(Globals.Melon.Spike, Globals.PlayerMelon);
		Assert.InRange(spike.transform.position.x, -2f, -0.1f);

		TestLevel.Run(1.5f);
		Assert.True(Vector3.Distance(spike.transform.position, carousel.originalMelonPos) < 0.02f, spike.transform.position.ToString());
		Assert.False(oscar.activeSelf);
		Assert.True(spike.audio.isPlaying);
		Assert.Contains(carousel.rollSound, spike.audio.PlayedClips);
		for (int i = 0; i < 4; i++) Assert.Equal(i == 3, carousel.MelonStats[i].activeSelf);
		Gui.Click("NextButton");
		Assert.Equal(Globals.Melon.Oscar, Globals.PlayerMelon);
		TestLevel.Run(1.5f);
		Assert.False(spike.activeSelf);
		Assert.False(spike.audio.isPlaying);
		Assert.True(oscar.audio.isPlaying);
		Assert.True(carousel.MelonStats[0].activeSelf);
	}

	[Fact]
	public void TheHelpPagesSlideAndTheirButtonsHideAtTheEnds()
	{
		MenuGUI menu = Menu();
		HelpCarousel help = menu.HelpScreen.GetComponent<HelpCarousel>();
		Gui.Click("HelpButton");
		Assert.False(help.PrevButton.gameObject.activeSelf);
		Assert.True(help.Steps[0].gameObject.activeSelf);
		Assert.False(help.Steps[1].gameObject.activeSelf);
		Gui.Click("NextButton");
		Assert.True(help.Steps[1].gameObject.activeSelf);
		Assert.True(help.PrevButton.gameObject.activeSelf);
		Assert.InRange(help.Steps[1].position.x, 0.5f, 1f);
		TestLevel.Run(1.2f);
		Assert.Equal(0f, help.Steps[1].position.x, 4);
		Assert.Equal(-1f, help.Steps[0].position.x, 4);
		Assert.False(help.Steps[0].gameObject.activeSelf);
		Gui.Click("NextButton");
		TestLevel.Run(1.2f);
		Assert.True(help.Steps[2].gameObject.activeSelf);
		Assert.False(help.NextButton.gameObject.activeSelf);
		Gui.Click("PrevButton");
		TestLevel.Run(1.2f);
		Assert.Equal(0f, help.Steps[1].position.x, 4);
		Assert.Equal(1f, help.Steps[2].position.x, 4);
		Assert.False(help.Steps[2].gameObject.activeSelf);
		Assert.True(help.NextButton.gameObject.activeSelf);
	}

	static void Drag(Slider slider, float x)
	{
		Vector3 knob = slider.Knob.transform.position;
		Host.MoveMouse(new Vector3(knob.x * Screen.width + 16, knob.y * Screen.height + 8, 0));
		Host.MouseButton(0, true);
		Host.Step();
		Host.MoveMouse(new Vector3(x, knob.y * Screen.height + 8, 0));
		Host.Step();
		Host.MouseButton(0, false);
		Host.Step();
	}

	[Fact]
	public void TheSettingsShowTheStoredValuesAndSetSteeringAndVolumes()
	{
		Globals.UseAccelerometer = true;
		Globals.MusicVolume = 0.25f;
		Globals.SoundVolume = 0.8f;
		Globals.SteeringSensitivity = 0.75f;
		MenuGUI menu = Menu();
		Gui.Click("SettingsButton");
		Host.Step();
		RadioButton[] radios = menu.SettingsScreen.GetComponentsInChildren<RadioButton>(false);
		Assert.True(radios[0].IsChecked);
		Assert.Same(radios[0].CheckedTexture, radios[0].guiTexture.texture);
		Assert.Same(radios[1].UncheckedTexture, radios[1].guiTexture.texture);
		Slider[] sliders = menu.SettingsScreen.GetComponentsInChildren<Slider>(false);
		Assert.Equal(0.25f, sliders[0].KnobValue);
		Assert.Equal(KnobMax - KnobRange * 0.75f, sliders[0].Knob.transform.position.x * Screen.width + 16, 2);
		Assert.Equal(KnobMax - KnobRange * 0.2f, sliders[1].Knob.transform.position.x * Screen.width + 16, 2);

		Gui.Click(radios[1].transform);
		Assert.False(Globals.UseAccelerometer);
		Assert.True(radios[1].IsChecked);
		Assert.False(radios[0].IsChecked);
		Assert.Same(radios[0].UncheckedTexture, radios[0].guiTexture.texture);
		Gui.Click(radios[0].transform);
		Assert.True(Globals.UseAccelerometer);

		Drag(sliders[0], KnobMax - KnobRange / 2);
		Assert.Equal(0.5f, Globals.MusicVolume, 3);
		Assert.Equal(0.5f, GameObject.Find("Music").audio.volume, 3);
		Drag(sliders[1], KnobMax - KnobRange * 0.9f);
		Assert.Equal(0.1f, AudioListener.volume, 3);
		Drag(sliders[2], 5000);
		Assert.Equal(1f, Globals.SteeringSensitivity);
		Assert.Equal(KnobMax, sliders[2].Knob.transform.position.x * Screen.width + 16, 2);
	}
}
