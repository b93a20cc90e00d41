/*
 * Runs the main menu by matching button releases to GameObject names to switch screens, cycle the
 * level choice and open the melon picker. Choosing a melon loads the scene named after
 * Globals.CurrentLevel. Outside the web player it loads directly. In the web player it polls every
 * 0.1 seconds and shows stream progress until the scene can be loaded.
 */
using UnityEngine;

public class MenuGUI : MonoBehaviour {
	public bool Initialize;
	public Button[] Buttons;
	public GameObject MainScreen;
	public GameObject HelpScreen;
	public GameObject SettingsScreen;
	public GameObject LevelSelectScreen;
	public GameObject MelonSelectScreen;
	public GameObject LoadingScreen;
	public GUIText LoadingPercent;
	
	public GameObject[] LevelOptions;
	
	private bool dummyLabel = true;
	private string levelToLoad = string.Empty;
	
	void Start() {
		// When Initialize is set, the list is replaced by every Button under this object, inactive
		// ones included.
		if(Initialize) {
			Buttons =
				System.Array.ConvertAll(
					this.transform.GetComponentsInChildren(typeof(Button), true),
					element => element as Button
				);
		}
		
		foreach(Button button in Buttons) {
			// Null entries are skipped, so empty inspector slots are tolerated.
			if(button != null) {
				button.ButtonUp += new System.EventHandler(HandleButtonUp);
			}
		}
		
		GameObject.Find("Footer_Version").guiText.text = "Version "+Game.Version;
	}
	
	private void HandleButtonUp(object sender, System.EventArgs e) {
		Button button = sender as Button;
		
		switch(button.gameObject.name) {
			case "SettingsButton" :
				SwitchToScreen(SettingsScreen);
				break ;
			case "HelpButton" :
				SwitchToScreen(HelpScreen);
				HelpScreen.GetComponent<HelpCarousel>().Activate();
				break ;
			case "StartButton" :
				SwitchToScreen(MelonSelectScreen);
				MelonSelectScreen.GetComponent<MelonSelectCarousel>().Activate();
				break ;
			case "BackToMenuButton" :
				SwitchToScreen(MainScreen);
				break ;
			case "NextLevelButton" :
				SwitchToNextLevel();
				break ;
			case "PrevLevelButton" :
				SwitchToPrevLevel();
				break ;
			case "ChooseLevelButton" :
				SwitchToScreen(MelonSelectScreen);
				MelonSelectScreen.GetComponent<MelonSelectCarousel>().Activate();
				break ;
			case "BackToLevelSelectButton" :
				SwitchToScreen(MainScreen);
				break ;
			case "ChooseMelonButton" :
				SwitchToScreen(LoadingScreen);
				if(Application.isWebPlayer) {
					// Scene names must equal the Level enum names; for example, Level.City loads
					// the scene "City".
					levelToLoad = System.Enum.GetName(typeof(Globals.Level), Globals.CurrentLevel);
					InvokeRepeating("StreamLoadLevel", 0, 0.1f);
				}
				else {
					Application.LoadLevel(System.Enum.GetName(typeof(Globals.Level), Globals.CurrentLevel));
				}
				break ;
		}
	}
	
	private void StreamLoadLevel() {
		// This repeats every 0.1 seconds until the level has streamed in, and the scene change
		// then destroys this object along with the repeating call. "P01" formats the fraction as a
		// percentage with one decimal, so 0.4567 shows about 45.7%.
		if(Application.CanStreamedLevelBeLoaded(levelToLoad)) {
			Application.LoadLevel(levelToLoad);
		}
		else {
			LoadingPercent.text = Application.GetStreamProgressForLevel(levelToLoad).ToString("P01");
		}
	}
	
	private void SwitchToScreen(GameObject screen) {
		screen.SetActive(true);
		// LevelSelectScreen is not in this list, so switching screens leaves it as it is; null
		// entries are skipped.
		GameObject[] screens = new GameObject[] {
			MainScreen, HelpScreen, SettingsScreen, 
			LoadingScreen, MelonSelectScreen
		};
		foreach(GameObject s in screens) {
			if(s != screen && s != null) {
				s.SetActive(false);
			}
		}
	}
	
	public void SwitchToLevel(Globals.Level level) {
		// Only the option named "LevelOption_" plus the level name, such as "LevelOption_Farm",
		// stays active.
		string targetLevel = "LevelOption_" + System.Enum.GetName(typeof(Globals.Level), level);
		foreach(GameObject lvlOption in LevelOptions) {
			lvlOption.SetActive(lvlOption.name == targetLevel ? true : false);
		}
		
		Globals.CurrentLevel = level;
	}
	
	public void SwitchToNextLevel() {
		// With two levels, next and previous both toggle between Farm and City; any other level
		// leaves the choice unchanged.
		switch(Globals.CurrentLevel) {
			case Globals.Level.Farm :
				SwitchToLevel(Globals.Level.City);
				break ;
			case Globals.Level.City :
				SwitchToLevel(Globals.Level.Farm);
				break ;
		}
	}
	
	public void SwitchToPrevLevel() {
		switch(Globals.CurrentLevel) {
			case Globals.Level.Farm :
				SwitchToLevel(Globals.Level.City);
				break ;
			case Globals.Level.City :
				SwitchToLevel(Globals.Level.Farm);
				break ;
		}
	}
	
	private void OnGUI() {
		if(dummyLabel) {
			GUI.SetNextControlName("playerNameTextField");
			GUI.Label(new Rect(0, 0, 0, 0), string.Empty);
		}
	}
}
