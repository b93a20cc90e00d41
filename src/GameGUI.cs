/*
 * Drives the in-race menus by routing button releases and race events to a single active screen,
 * and pauses by changing the time scale and the shared pause flag. Start subscribes one handler to
 * every button's ButtonUp event. HandleButtonUp picks the action from the button's GameObject
 * name, so a renamed button silently loses its action. The race start event shows the game screen,
 * and the race end event shows the results screen. Quitting or ending the race unpauses, resets
 * the race state and loads the "Menu" scene.
 */
using UnityEngine;

public class GameGUI : MonoBehaviour {
	public bool Initialize;
	public Button[] Buttons;
	
	public GameObject GameScreen;
	public GameObject PauseScreen;
	public GameObject HelpScreen;
	public GameObject SettingsScreen;
	public GameObject ConfirmQuitScreen;
	public GameObject LoadingScreen;
	public GameObject RaceResultsScreen;
	public GameObject SubmitScoreScreen;
	public GameObject HighScoresScreen;
	public GameObject TutorialScreen;
	
	public RaceManager RaceManager;
	
	private bool dummyLabel = true;
	
	public void Start() {
		// When Initialize is set, the inspector list is replaced by every Button under this
		// object, inactive ones included, so buttons on hidden screens get wired too.
		if(Initialize) {
			Buttons =
				System.Array.ConvertAll(
					this.transform.GetComponentsInChildren(typeof(Button), true),
					element => element as Button
				);
		}
		
		if(RaceManager != null) {
			RaceManager.PostRaceStarted += new System.EventHandler(HandleRaceManagerPostRaceStarted);
			RaceManager.RaceEnded += new System.EventHandler(HandleRaceManagerRaceEnded);
		}
		
		// Entries are not null-checked here, so every slot in Buttons must be assigned.
		foreach(Button button in Buttons) {
			button.ButtonUp += new System.EventHandler(HandleButtonUp);
		}
	}
	
	private void HandleRaceManagerPostRaceStarted(object sender, System.EventArgs e) {
		SwitchToScreen(GameScreen);
		ShowHideButtonControls();
	}
	
	private void HandleRaceManagerRaceEnded(object sender, System.EventArgs e) {
		SwitchToScreen(RaceResultsScreen);
	}
	
	public void ShowHideButtonControls() {
		bool showButtons = false;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if(!Globals.UseAccelerometer) {
				showButtons = true;
			}
		}
	}
	
	private void HandleButtonUp(object sender, System.EventArgs e) {
		Button button = sender as Button;
		
		// Cases match exact GameObject names; a name with no case does nothing.
		switch(button.gameObject.name) {
			case "PauseButton" :
				SwitchToScreen(PauseScreen);
				Pause(true);
				break ;
			case "ResumeButton" :
				SwitchToScreen(GameScreen);
				Pause(false);
				ShowHideButtonControls();
				break ;
			case "SettingsButton" :
				SwitchToScreen(SettingsScreen);
				break ;
			case "NoQuitButton" :
				SwitchToScreen(PauseScreen);
				break ;
			case "BackToMenuButton" :
				SwitchToScreen(PauseScreen);
				break ;
			case "QuitButton" :
				SwitchToScreen(ConfirmQuitScreen);
				break ;
			case "YesQuitButton" :
				SwitchToScreen(LoadingScreen);
				PauseManager.Instance.Reset();
				Pause(false);
				Globals.State = Globals.RaceState.Init;
				Application.LoadLevel("Menu");
				break ;
			case "EndRaceButton" :
				EndRace();
				break ;
			case "HelpButton" :
				SwitchToScreen(HelpScreen);
				HelpScreen.GetComponent<HelpCarousel>().Activate();
				break ;
			case "ToSubmitScoreButton" :
				dummyLabel = false;
				SwitchToScreen(SubmitScoreScreen);
				SubmitScoreScreen.GetComponent<SubmitScoreScreen>().Activate();
				break;
			case "ToHighScoresButton" :
				dummyLabel = true;
				SwitchToScreen(HighScoresScreen);
				HighScoresScreen.GetComponent<HighScoresScreen>().Activate();
				break ;
			case "SkipCinematicsButton" :
				RaceManager.CinematicsStart.Skip();
				TutorialScreen.SetActive(false);
				break ;
		}
	}
	
	private void EndRace() {
		SwitchToScreen(LoadingScreen);
		PauseManager.Instance.Reset();
		Pause(false);
		Globals.State = Globals.RaceState.Init;
		Application.LoadLevel("Menu");
	}
	
	private void Pause(bool on) {
		if(on) {
			// Scaled time is slowed to a tiny positive value rather than stopped at zero; resuming
			// restores a scale of 1.
			Time.timeScale = 0.000001f;
			PauseManager.Instance.Paused = true;
		}
		else {
			Time.timeScale = 1;
			PauseManager.Instance.Paused = false;
		}
	}
	
	private void SwitchToScreen(GameObject screen) {
		screen.SetActive(true);
		// TutorialScreen is not in this list, so switching screens leaves it alone; only the
		// skip-cinematics button hides it.
		GameObject[] screens =
			new GameObject[] {
				GameScreen, PauseScreen, SettingsScreen,
				ConfirmQuitScreen, LoadingScreen, RaceResultsScreen, HelpScreen, SubmitScoreScreen, HighScoresScreen
			};
		foreach(GameObject s in screens) {
			if(s != screen) {
				s.SetActive(false);
			}
		}
	}
	
	public void OnScoreSubmitted() {
		dummyLabel = true;
		SwitchToScreen(HighScoresScreen);
		HighScoresScreen.GetComponent<HighScoresScreen>().Activate();
	}
	
	private void OnGUI() {
		// While dummyLabel is true, each GUI pass draws an empty zero-size label named
		// "playerNameTextField". The submit-score button clears the flag, and showing high scores
		// sets it again.
		if(dummyLabel) {
			GUI.SetNextControlName("playerNameTextField");
			GUI.Label(new Rect(0, 0, 0, 0), string.Empty);
		}
	}
}
