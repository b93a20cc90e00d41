// Jobs #7-#10 in a menu level built with the objects their scripts look up or are given.
using UnityEngine;
using Xunit;
using static Gui;
using static RaceLevel;
using static TestLevel;
using static Xunit.Assert;

public class MenuTests
{
	// A slider is 256 px wide at 1024; its knob's centre starts at 528 px, the right end.
	const float KnobMax = 528, KnobRange = 256 * 0.87f;

	/// <summary>
	/// Loads a fresh Menu level whose builder creates each screen, button and component the menu
	/// looks up, then returns the MenuGUI made in that build.
	/// </summary>
	static MenuGUI Menu()
	{
		MenuGUI menu = null;
		Load("Menu", delegate
		{
			Transform t = Make("Menu", null).transform;
			menu = t.gameObject.AddComponent<MenuGUI>();
			menu.Initialize = true;
			Screens(menu, t, "Main:StartButton,SettingsButton,HelpButton,NextLevelButton,PrevLevelButton Help:BackToMenuButton " +
				"Settings:BackToMenuButton MelonSelect:ChooseMelonButton,BackToLevelSelectButton Loading");
			menu.MainScreen.SetActive(true);
			menu.LevelOptions = new[] { Make("LevelOption_Farm", t), Make("LevelOption_City", t) };
			Fill(menu.HelpScreen.AddComponent<HelpCarousel>()).Steps = new[] { Make("0", t).transform, Make("1", t).transform, Make("2", t).transform };

			Transform settings = menu.SettingsScreen.AddComponent<SettingsScreen>().transform;
			// The Tilting option is named TiltSteeringOption, and both radios share the Steering
			// value type.
			foreach (string value in new[] { "Tilting", "Buttons" })
			{
				RadioButton radio = Fill(Add<RadioButton>(value == "Tilting" ? "TiltSteeringOption" : value, settings));
				radio.ValueType = "Steering";
				radio.Value = value;
			}
			foreach (string kind in "MusicVolume SoundVolume SteeringSensitivity".Split(' '))
			{
				Slider slider = Fill(Add<Slider>(kind + "Slider", settings));
				slider.guiTexture.texture = new Texture2D(512, 32);
				slider.ValueType = kind;
				// Knobs are 32 px square, and Knob and Drag add half of that to reach the centre.
				slider.Knob.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 32, 32);
				slider.Knob.transform.position = new Vector3(0.5f, slider.transform.position.y, 0);
			}

			MelonSelectCarousel carousel = Fill(menu.MelonSelectScreen.AddComponent<MelonSelectCarousel>());
			carousel.Melons = new GameObject[4];
			carousel.MelonStats = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				carousel.Melons[i] = Make("Melon", carousel.transform);
				carousel.Melons[i].AddComponent<AudioSource>().clip = new AudioClip("Voice", 10);
				// Melon i gets the sequence value i + 1; MelonSelect calls index 0 Oscar and index
				// 3 Spike.
				Fill(carousel.Melons[i].AddComponent<FaceMorph>()).sequence = (Globals.Melon)(i + 1);
				carousel.MelonStats[i] = Make("Stats", carousel.transform);
			}
			carousel.originalMelonPos = new Vector3(0, 0, 5);

			menu.LoadingPercent = Make("Percent", t).AddComponent<GUIText>();
			Make("Footer_Version", t).AddComponent<GUIText>();
			Make("Music", t).AddComponent<AudioSource>().gameObject.AddComponent<Music>();
			t.gameObject.SetActive(true);
		});
		return menu;
	}

	[Fact]
	public void MainMenu()
	{
		Globals.CurrentLevel = Globals.Level.Farm;
		MenuGUI menu = Menu();
		Equal("Version " + Game.Version, GameObject.Find("Footer_Version").guiText.text);
		// The arrow buttons cycle the level options, and the level is registered with Host before
		// ChooseMelonButton so its load can be checked by name.
		Click("NextLevelButton");
		Equal(Globals.Level.City, Globals.CurrentLevel);
		True(menu.LevelOptions[1].activeSelf && !menu.LevelOptions[0].activeSelf);
		Click("PrevLevelButton");
		Equal(Globals.Level.Farm, Globals.CurrentLevel);
		Click("StartButton");
		Only(menu, menu.MelonSelectScreen);
		Click("BackToLevelSelectButton");
		Only(menu, menu.MainScreen);
		Click("NextLevelButton");
		Click("StartButton");
		Host.RegisterLevel("City", delegate { });
		Click("ChooseMelonButton");
		Equal("City", Host.LoadedLevel);

		// The web player streams it in, showing how much has come.
		Globals.CurrentLevel = Globals.Level.Farm;
		// A second menu on the web player: with 0.425 of the stream in, the loading screen shows
		// 42.5, and the level loads once streaming is complete.
		menu = Menu();
		Host.SetPlatform(RuntimePlatform.WindowsWebPlayer, true);
		Host.RegisterLevel("Farm", delegate { });
		Host.SetStreamProgress(0.425f);
		Click("StartButton");
		Click("ChooseMelonButton");
		Only(menu, menu.LoadingScreen);
		Contains("42.5", menu.LoadingPercent.text);
		Host.SetStreamProgress(1);
		Run(0.2f);
		Equal("Farm", Host.LoadedLevel);
	}

	[Fact]
	public void MelonSelect()
	{
		// Prev from the first melon wraps to the last, and Next pressed while the carousel still
		// moves is expected to be ignored; after it settles, Next wraps back to the first.
		MelonSelectCarousel carousel = Menu().MelonSelectScreen.GetComponent<MelonSelectCarousel>();
		GameObject oscar = carousel.Melons[0], spike = carousel.Melons[3];
		Click("StartButton");
		Equal(Globals.Melon.Oscar, Globals.PlayerMelon);
		Run(1.5f);
		Click("PrevButton");
		Equal(Globals.Melon.Spike, Globals.PlayerMelon);
		False(carousel.MelonStats[0].activeSelf);
		Click("NextButton");
		Equal(Globals.Melon.Spike, Globals.PlayerMelon);
		InRange(spike.transform.position.x, -2f, -0.1f);
		Run(1.5f);
		True(Vector3.Distance(spike.transform.position, carousel.originalMelonPos) < 0.02f);
		False(oscar.activeSelf);
		for (int i = 0; i < 4; i++) Equal(i == 3, carousel.MelonStats[i].activeSelf);
		True(spike.audio.isPlaying);
		Click("NextButton");
		Equal(Globals.Melon.Oscar, Globals.PlayerMelon);
	}

	[Fact]
	public void HelpPages()
	{
		// Steps slide one unit per page: the shown step sits at x 0, the one before at -1 and the
		// one after at 1, and steps off screen are hidden.
		HelpCarousel help = Menu().HelpScreen.GetComponent<HelpCarousel>();
		GameObject prev = help.PrevButton.gameObject, next = help.NextButton.gameObject;
		Click("HelpButton");
		False(prev.activeSelf || help.Steps[1].gameObject.activeSelf);
		Click("NextButton");
		True(prev.activeSelf && help.Steps[1].gameObject.activeSelf);
		Run(1.2f);
		Equal(0f, help.Steps[1].position.x, 4);
		Equal(-1f, help.Steps[0].position.x, 4);
		False(help.Steps[0].gameObject.activeSelf);
		Click("NextButton");
		Run(1.2f);
		// On the last step the next button is expected hidden, and going back shows it again.
		False(next.activeSelf);
		Click("PrevButton");
		Run(1.2f);
		Equal(0f, help.Steps[1].position.x, 4);
		Equal(1f, help.Steps[2].position.x, 4);
		True(next.activeSelf && !help.Steps[2].gameObject.activeSelf);
	}

	static float Knob(Slider slider)
	{
		// The knob's left edge in pixels plus half its 32 px width gives the screen x of its
		// centre.
		return slider.Knob.transform.position.x * Screen.width + 16;
	}

	// Presses on the knob's centre, moves to x and lets go, a frame each.
	static void Drag(Slider slider, float x)
	{
		// 8 px above the knob's bottom edge keeps the pointer inside its 32 px height.
		float y = slider.Knob.transform.position.y * Screen.height + 8;
		Host.MoveMouse(new Vector3(Knob(slider), y, 0));
		Host.MouseButton(0, true);
		Host.Step();
		Host.MoveMouse(new Vector3(x, y, 0));
		Host.Step();
		Host.MouseButton(0, false);
		Host.Step();
	}

	[Fact]
	public void Settings()
	{
		Globals.UseAccelerometer = true;
		Globals.MusicVolume = 0.25f;
		MenuGUI menu = Menu();
		Click("SettingsButton");
		Host.Step();
		RadioButton[] radios = menu.SettingsScreen.GetComponentsInChildren<RadioButton>(false);
		Slider[] sliders = menu.SettingsScreen.GetComponentsInChildren<Slider>(false);
		// UseAccelerometer set true is expected to check the Tilting radio and uncheck Buttons.
		Same(radios[0].CheckedTexture, radios[0].guiTexture.texture);
		Same(radios[1].UncheckedTexture, radios[1].guiTexture.texture);
		// A value v puts the knob KnobRange × (1 − v) left of KnobMax, so music at 0.25 gives 528
		// − 222.72 × 0.75 = 360.96.
		Equal(KnobMax - KnobRange * 0.75f, Knob(sliders[0]), 2);

		Click(radios[1]);
		False(Globals.UseAccelerometer);
		Same(radios[0].UncheckedTexture, radios[0].guiTexture.texture);
		Same(radios[1].CheckedTexture, radios[1].guiTexture.texture);
		Click(radios[0]);
		True(Globals.UseAccelerometer);

		// Dragging to halfway, 416.64, is expected to give 0.5, and dragging to 0.9 of the range
		// left, 327.55, is expected to give 0.1.
		Drag(sliders[0], KnobMax - KnobRange / 2);
		Equal(0.5f, GameObject.Find("Music").audio.volume, 3);
		Drag(sliders[1], KnobMax - KnobRange * 0.9f);
		Equal(0.1f, AudioListener.volume, 3);
		// Dragged past its end, the knob stops there.
		Drag(sliders[2], 5000);
		Equal(1f, Globals.SteeringSensitivity);
		Equal(KnobMax, Knob(sliders[2]), 2);
	}
}
