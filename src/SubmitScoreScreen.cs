/*
 * Runs the online score submission after a race. Activate points the timer at the player and pings
 * the score server, and only an exact "alive" reply shows the name entry form. The form filters
 * the name to letters, digits, underscore and space, and it enables submit only when the name is
 * not empty. Submitting hides the form, builds a pipe-separated record of name, time, melon, level
 * and site, encrypts it and posts it. A reply starting with "success|" passes the score id to the
 * high scores screen and notifies parents.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;

public class SubmitScoreScreen : MonoBehaviour {
	
	public RaceManager				RaceManager;
	public PlayerRaceTime			PlayerTime;
	public Rect						playerNameRect;
	public GUIStyle					playerNameStyle;
	public string					playerNameInput = string.Empty;
	public int						playerMaxChar = 14;
	public TextWithShadow			ServerMessage;
	public GameObject				entryForm;
	public Button					submitButton;
	public HighScoresScreen			HighScoresScreen;
	
	private bool showingEntryForm = false;
	private bool focusOnTextField = false;
	
	private readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
	private readonly string SaltKey = "SALT_PLACEHOLDER";
	private readonly string VIKey = "IV_PLACEHOLDER16";
	
	public void Start(){
		submitButton.ButtonUp += HandleSubmitButton;
	}
	
	public void Activate(){
		PlayerTime.Melon = RaceManager.playerRacer;
		
		ServerMessage.SetText("Connecting...");
		
		StartCoroutine("PingServer");
	}
	
	private void OnGUI(){
		if(showingEntryForm){
			float botLeftX = Screen.width * playerNameRect.x;
			float botLeftY = Screen.height * playerNameRect.y;
			float w = Screen.width * playerNameRect.width;
			float h = Screen.width * playerNameRect.height;
			
			// Set a control name for first responder
			GUI.SetNextControlName("playerNameTextField");
			playerNameInput = GUI.TextField(new Rect(botLeftX,botLeftY,w,h),
				playerNameInput,playerMaxChar,playerNameStyle);
			// Disallowed characters are stripped on every GUI pass, after the TextField has
			// applied the playerMaxChar cap.
			playerNameInput = Regex.Replace(playerNameInput, "[^a-zA-Z0-9_ ]", string.Empty);
			
			// Focus is requested once after the form is shown, after the control has been named in
			// this pass.
			if(focusOnTextField){
				GUI.FocusControl("playerNameTextField");
				focusOnTextField = false;
			}
			
			submitButton.ButtonEnabled(playerNameInput.Length != 0);
		}
	}
	
	IEnumerator PingServer() {
		WWWForm form = new WWWForm();
		form.AddField("action", "ping");
		WWW www = new WWW(ServerMessenger.ScoreServerAddress, form);
		
		// Polls once per frame until the request completes or reports an error.
		while (!www.isDone && string.IsNullOrEmpty(www.error)) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log("WWW Error: " + www.error);
			ServerMessage.SetText("Sorry, we can't connect :(");
			yield break;
		}
		
		Debug.Log("WWW Result = " + www.text);
		
		if(www.text == "alive"){
			ServerMessage.SetText(string.Empty);
			ShowEntryForm(true);
		} else {
			ServerMessage.SetText("Sorry, we can't connect :(");
		}
	}
	
	private void ShowEntryForm(bool show){
		entryForm.SetActive(show);
		showingEntryForm = show;
		if(show){
			focusOnTextField = true;
			submitButton.ButtonEnabled(playerNameInput.Length != 0);
		}
	}
	
	private void HandleSubmitButton(object sender, System.EventArgs e){
		ServerMessage.SetText("Submitting...");
		ShowEntryForm(false);
		StartCoroutine("SubmitScore");
	}
	
	IEnumerator SubmitScore() {
		
		WWWForm form = new WWWForm();
		form.AddField("action", "submit");
		string playerName = playerNameInput;
		// Requires an entry for the player in FinishedRaceTimes.
		string raceTime = RaceManager.FinishedRaceTimes[RaceManager.playerRacer].ToString();
		string melon = ((int)Globals.PlayerMelon).ToString();
		string level = ((int)Globals.CurrentLevel).ToString();
		string site = "0";
		// Fields are joined with | in a fixed order; the name filter keeps | out of the name, so
		// the fields stay separable.
		string data = playerName+"|"+raceTime+"|"+melon+"|"+level+"|"+site;
		
		Debug.Log("submit score data: "+data);
		
		string encryptedData = Encrypt(data);
		
		Debug.Log("submit score data (encrypted): "+encryptedData);
		
		form.AddField("data", encryptedData);
		WWW www = new WWW(ServerMessenger.ScoreServerAddress, form);
		
		while (!www.isDone && string.IsNullOrEmpty(www.error)) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log("WWW Error: " + www.error);
			ServerMessage.SetText("Sorry, we can't connect :(");
			yield break;
		}
		
		Debug.Log("WWW Result = " + www.text);
		
		if(www.text.StartsWith("success|")){
			// The id is what remains after removing the "success|scoreId=" text, so
			// "success|scoreId=42" gives "42".
			HighScoresScreen.playerScoreId = www.text.Replace("success|scoreId=", string.Empty);
			SendMessageUpwards("OnScoreSubmitted");
		} else {
			ServerMessage.SetText("Sorry, we can't connect :(");
		}
	}
	
	/// <summary>
	/// Derives a 256-bit key with PBKDF2 from PasswordHash and the ASCII bytes of SaltKey. It then
	/// encrypts the UTF-8 text with Rijndael in CBC mode, using the ASCII bytes of VIKey as the IV,
	/// and returns Base64. Zero padding adds no length marker, so the ciphertext is a multiple of
	/// the 16-byte block, and the IV must also be 16 bytes.
	/// </summary>
	private string Encrypt(string plainText)
    {
       	byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        
		Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey));
		byte[] keyBytes = password.GetBytes(32);
		
		RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Mode = CipherMode.CBC;
		symmetricKey.Padding = PaddingMode.Zeros;
		
		ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
 		
		byte[] cipherTextBytes;
		
		using(MemoryStream memoryStream = new MemoryStream())
		{
			using(CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
				cryptoStream.FlushFinalBlock();
				// ToArray is read after FlushFinalBlock so the last padded block is included.
				cipherTextBytes = memoryStream.ToArray();
				cryptoStream.Close();
            }
            memoryStream.Close();
        }
        return Convert.ToBase64String(cipherTextBytes);
	}
}
