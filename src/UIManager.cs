/*
 * Runs the game's screens and settings: the death screen with highscore saving, the pause, options
 * and about panels, and toggles that cycle values stored in PlayerPrefs. Update shows the death
 * screen while dead. When forAirspace is set, it also tracks the Leap controller connection,
 * showing plugIn and pausing when it is lost. The Cancel button or the device's Action2 pauses,
 * resumes or goes back depending on which panel is open. Player and CamChanger read paused and
 * Player writes dead and finalScore. Pausing works by setting Time.timeScale to 0, and each panel
 * switch also swaps the matching system object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;

using Leap;

public class UIManager : MonoBehaviour {

	/// <summary>
	/// When true, the Cursor component on Canvas/Cursor stands in for the system cursor and the
	/// Leap connection is watched; otherwise the system cursor is used and that image is hidden.
	/// </summary>
	public bool forAirspace;
	/// <summary>
	/// Set by Player on a Finish hit; BlockDestroyer and this Update react to it.
	/// </summary>
	public bool dead;
	public int finalScore;
	public GameObject deathScreen;
	public GameObject pauseScreen;
	public GameObject optionsScreen;
	public GameObject aboutScreen;
	public GameObject gameUI;
	/// <summary>
	/// Read by Player and CamChanger to hold back stick, hand and camera input.
	/// </summary>
	public bool paused;
	public bool inOptions;
	public GameObject systemDeath;
	public GameObject systemPause;
	public GameObject systemOptions;
	public GameObject systemAbout;
	public GameObject plugIn;

	private Controller controller;

	private InputDevice js;

	// Use this for initialization
	void Start () {
		if (InputManager.Devices.Count > 0) {
			js = InputManager.Devices[0];
		} else {
			js = InputManager.ActiveDevice;
		}

		controller = new Controller();
	}
	
	// Update is called once per frame
	void Update () {
		if (dead) {
			// GameObject.Find only returns active objects, so this block acts only while
			// Canvas/GameUI is active.
			if (GameObject.Find("Canvas/GameUI") != null) {
				if (forAirspace) {
					GameObject.Find("Canvas/Cursor").GetComponent<Cursor>().showCursor(true);
				} else {
					UnityEngine.Cursor.visible = true;
				}
				deathScreen.SetActive(true);
				gameUI.SetActive(false);
				// A score above the stored highscore is saved and shown as a new highscore; a tie
				// keeps the Final Score label.
				if (finalScore <= PlayerPrefs.GetInt("highscore")) {
					GameObject.Find("Canvas/Dead/Final Score").GetComponent<Text>().text = "Final Score: " + finalScore;
				} else {
					GameObject.Find("Canvas/Dead/Final Score").GetComponent<Text>().text = "New Highscore: " + finalScore;
					PlayerPrefs.SetInt("highscore", finalScore);
				}
			}
		}

		if (forAirspace) {
			// plugIn changes only when the connection state changes, so the pause fires once per
			// disconnect, and only in the Game level while no Canvas/Dead object is active.
			if (controller.IsConnected && plugIn.activeSelf) {
				plugIn.SetActive(false);
			} else if (!controller.IsConnected && !plugIn.activeSelf) {
				plugIn.SetActive(true);
				if (GameObject.Find("Canvas/Dead") == null && Application.loadedLevelName == "Game") {
					onPause();
				}
			}
		} else {
			// Without forAirspace the Cursor image is hidden every frame.
			GameObject.Find("Canvas/Cursor").GetComponent<Image>().enabled = false;
		}

		// The button works only in the Game level while alive. With forAirspace, it works only
		// when the Leap is disconnected or sees a hand, so a connected Leap with no hand leaves
		// the pause in place.
		if ((js.Action2.WasPressed || Input.GetButtonDown("Cancel")) && Application.loadedLevelName == "Game" && !dead && (!forAirspace || !controller.IsConnected || controller.Frame().Hands.Count > 0)) {
			if (!paused) {
				onPause();
			} else if (paused && !inOptions && !aboutScreen.activeSelf && GameObject.Find("Canvas/PlugIn") == null) {
				resume();
			} else if (paused && inOptions) {
				goBack ();
			} else if (paused && aboutScreen.activeSelf) {
				aboutBack ();
			}
		}
	}

	public void onPause () {//Sets pause screen visible and pauses game
		paused = true;
		pauseScreen.SetActive(true);
		gameUI.SetActive(false);
		if (forAirspace) {
			GameObject.Find("Canvas/Cursor").GetComponent<Cursor>().showCursor(true);
		} else {
			UnityEngine.Cursor.visible = true;
		}
		// With timeScale 0, Player skips steering and its deltaTime-based movement stops; resume
		// and menu set it back to 1.
		Time.timeScale = 0;

		systemDeath.SetActive(false);
		systemPause.SetActive(true);
	}
	void fixText () { //Puts relevant option descriptions on screen
		if (PlayerPrefs.GetInt("confetti") == 0) {
			GameObject.Find("Canvas/Options/Confetti/Text").GetComponent<Text>().text = "Active";
		} else {
			GameObject.Find("Canvas/Options/Confetti/Text").GetComponent<Text>().text = "Disabled";
		}
		
		if (PlayerPrefs.GetInt("camera") == 0) {
			GameObject.Find("Canvas/Options/Camera/Text").GetComponent<Text>().text = "First Person";
		} else {
			GameObject.Find("Canvas/Options/Camera/Text").GetComponent<Text>().text = "Third Person";
		}

		if (PlayerPrefs.GetInt ("dots") == 0) {
			GameObject.Find("Canvas/Options/Dots/Text").GetComponent<Text>().text = "Disabled";
		} else {
			GameObject.Find("Canvas/Options/Dots/Text").GetComponent<Text>().text = "Active";	
		}

		// Audio 0 plays everything, 1 is labelled Sound FX and 2 is silent; Player checks these
		// values, for example playing countdown ticks only for 0 or 1.
		if (PlayerPrefs.GetInt ("audio") == 0) {
			GameObject.Find("Canvas/Options/Audio/Text").GetComponent<Text>().text = "Active";
		} else if (PlayerPrefs.GetInt ("audio") == 1) {
			GameObject.Find("Canvas/Options/Audio/Text").GetComponent<Text>().text = "Sound FX";
		} else if (PlayerPrefs.GetInt ("audio") == 2) {
			GameObject.Find("Canvas/Options/Audio/Text").GetComponent<Text>().text = "Disabled";
		}

		// Sensitivity 0, 1 and -1 map to stickMod 2, 1.5 and 3 in Player.
		if (PlayerPrefs.GetInt ("sensitivity") == 0) {
			GameObject.Find("Canvas/Options/Sensitivity/Text").GetComponent<Text>().text = "Medium";
		} else if (PlayerPrefs.GetInt ("sensitivity") == 1) {
			GameObject.Find("Canvas/Options/Sensitivity/Text").GetComponent<Text>().text = "High";
		} else if (PlayerPrefs.GetInt ("sensitivity") == -1) {
			GameObject.Find("Canvas/Options/Sensitivity/Text").GetComponent<Text>().text = "Low";
		}

		if (PlayerPrefs.GetInt ("vertical") == 0) {
			GameObject.Find("Canvas/Options/Vertical/Text").GetComponent<Text>().text = "Standard";
		} else {
			GameObject.Find("Canvas/Options/Vertical/Text").GetComponent<Text>().text = "Inverted";
		}
	}

	public void replay () {//Resets game
		Application.LoadLevel("Game");
	}
	public void resume () {//Unpauses game
		if (forAirspace) {
			GameObject.Find("Canvas/Cursor").GetComponent<Cursor>().showCursor(false);
		} else {
			UnityEngine.Cursor.visible = false;
		}
		gameUI.SetActive(true);
		Time.timeScale = 1;
		pauseScreen.SetActive(false);
		paused = false;

		systemPause.SetActive(false);
		systemDeath.SetActive(true);
	}
	public void options () {//Sets options screen visible
		pauseScreen.SetActive(false);
		optionsScreen.SetActive(true);
		inOptions = true;
		fixText();

		systemPause.SetActive(false);
		systemOptions.SetActive(true);
	}
	public void menu () {//Returns to menu
		// Time.timeScale is global and survives a level load, so it is reset to 1 first.
		Time.timeScale = 1;
		Application.LoadLevel("Menu");
	}
	public void confetti () {//Sets confetti settings
		if (PlayerPrefs.GetInt ("confetti") == 0) {
			PlayerPrefs.SetInt ("confetti", 1);
		} else {
			PlayerPrefs.SetInt ("confetti", 0);
		}
		fixText();
	}
	public void cameraMode () {//Sets camera settings
		if (PlayerPrefs.GetInt ("camera") == 0) {
			PlayerPrefs.SetInt ("camera", 1);
		} else {
			PlayerPrefs.SetInt ("camera", 0);
		}
		fixText();
	}
	public void showDots () {//Sets dot visibility settings
		if (PlayerPrefs.GetInt ("dots") == 0) {
			PlayerPrefs.SetInt ("dots", 1);
		} else {
			PlayerPrefs.SetInt ("dots", 0);
		}
		fixText();
	}
	public void audioToggle () {//Sets sound settings
		//0 == All
		//2 == None
		if (PlayerPrefs.GetInt ("audio") == 0) {
			PlayerPrefs.SetInt ("audio", 1);
		} else if (PlayerPrefs.GetInt ("audio") == 1) {
			PlayerPrefs.SetInt ("audio", 2);
		} else if (PlayerPrefs.GetInt("audio") == 2) {
			PlayerPrefs.SetInt ("audio", 0);
		}
		fixText();
	}
	public void goBack () {//Sets pause screen active instead of options
		optionsScreen.SetActive(false);
		pauseScreen.SetActive(true);
		inOptions = false;

		systemOptions.SetActive(false);
		systemPause.SetActive(true);
	}
	public void sensitivity () {//Sets control sensitivity
		// Cycles 0, 1, -1, 0, labelled Medium, High and Low.
		if (PlayerPrefs.GetInt ("sensitivity") == 0) {
			PlayerPrefs.SetInt ("sensitivity", 1);
		} else if (PlayerPrefs.GetInt ("sensitivity") == 1) {
			PlayerPrefs.SetInt ("sensitivity", -1);
		} else if (PlayerPrefs.GetInt ("sensitivity") == -1) {
			PlayerPrefs.SetInt ("sensitivity", 0);
		}
		fixText();
	}
	public void vertical() {//Sets inverted vertical control
		if (PlayerPrefs.GetInt ("vertical") == 0) {
			PlayerPrefs.SetInt("vertical", 1);
		} else {
			PlayerPrefs.SetInt("vertical", 0);
		}
		fixText();
	}
	public void quit () {//Exits application
		// In a web player the page address is cut back to its parent folder: the first Remove
		// drops the file name, the second drops the last folder but keeps its slash, so
		// a/b/index.html becomes a/.
		if (Application.isWebPlayer) {
			string url = Application.absoluteURL;
			url = url.Remove(url.LastIndexOf("/"));
			url = url.Remove(url.LastIndexOf("/") + 1);
			Application.OpenURL(url);
		} else {
			Application.Quit();
		}
		Debug.Log("Quit game at " + Time.time);
	}
	public void about() { //Displays the About Screen.
		pauseScreen.SetActive (false);
		aboutScreen.SetActive (true);

		systemPause.SetActive (false);
		systemAbout.SetActive (true);
	}
	public void aboutBack() { //Returns to the Pause Screen.
		aboutScreen.SetActive (false);
		pauseScreen.SetActive (true);

		systemAbout.SetActive (false);
		systemPause.SetActive (true);
	}
}
