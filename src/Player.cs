/*
 * Drives a snake-like player through a cubic grid. After a three-second countdown it moves forward
 * continuously, turns in 90-degree steps on keyboard, InControl device or Leap hand input, and
 * leaves a trail of block objects behind it. The rounded cells it has occupied are kept in chain,
 * newest first, capped at length, and Finish-tagged objects on cells that drop off the end are
 * destroyed. Touching a Finish object ends the run by flagging UIManager as dead and disabling
 * this component and CamChanger. Touching food grows the cap, recomputes speed, raises the score
 * and asks FoodManager to place the food again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;

using Leap;

public class Player : MonoBehaviour {

	public float speed;
	[HideInInspector]
	public bool dead = false;

	private Vector3 camStart;
	private bool isDown;
	private bool isUp;
	private bool isLeft;
	private bool isRight;
	private bool alreadyMoved;
	/// <summary>
	/// Last key turn: 0 right, 1 up key, 2 left, 3 down key.
	/// </summary>
	private int lastDirection;

	public GameObject grid;
	public int gridSize;
	public GameObject block;
	public GameObject confetti;
	public GameObject explosion;
	private int score;
	[HideInInspector]
	public List<Vector3> chain = new List<Vector3>();
	/// <summary>
	/// Cap on chain's size; starts at 11 and grows by 5 per food eaten.
	/// </summary>
	private int length = 11;
	public GameObject dots;
	private float elapsedTime = 0f;
	private int countdown = 3;
	public GameObject timer;
	private bool paused;
	public int playerNum;

	private Controller controller;
	private Frame frame;
	/// <summary>
	/// Pitch -1.5 and roll 0 are the neutral hand pose used whenever no hand is read; the hand
	/// thresholds in Update are offsets from these values.
	/// </summary>
	private float pitch = -1.5f;
	private float roll = 0f;

	/// <summary>
	/// Progress of the camera swing after a turn; posRound sets it to 0.
	/// </summary>
	private float time = 1;

	private InputDevice js;

	void Start () {

		// Look to link InControl controllers
		if (InputManager.Devices.Count > 0) {
			js = InputManager.Devices[0];
		} else {
			js = InputManager.ActiveDevice;
		}

		GameObject.Find ("Canvas/Cursor").GetComponent<Cursor>().showCursor(false);
		playerNum = GameObject.FindGameObjectsWithTag ("Player").Length;

		GameObject.Find("Canvas/GameUI/Highscore").GetComponent<Text>().text = "Highscore: " + PlayerPrefs.GetInt("highscore");

		elapsedTime = 0f;
		countdown = 3;
		// Audio settings 0 and 1 allow sound effects; the first tick starts 0.1 s into the clip.
		if (PlayerPrefs.GetInt ("audio") == 0 || PlayerPrefs.GetInt ("audio") == 1) {
			timer.GetComponent<AudioSource>().Play();
			timer.GetComponent<AudioSource>().time = 0.1f;
		}

		// Integer division halves gridSize, so with gridSize 10 the walls sit at ±5.5 and are
		// scaled to 11, just enclosing cells -5 to 5.
		GameObject.Find ("Walls/1").transform.position = new Vector3 (0, 0, gridSize / 2 + 0.5f);
		GameObject.Find ("Walls/2").transform.position = new Vector3 (0, 0, -gridSize / 2 - 0.5f);
		GameObject.Find ("Walls/3").transform.position = new Vector3 (-gridSize / 2 - 0.5f, 0, 0);
		GameObject.Find ("Walls/4").transform.position = new Vector3 (gridSize / 2 + 0.5f, 0, 0);
		GameObject.Find ("Walls/5").transform.position = new Vector3 (0, gridSize / 2 + 0.5f, 0);
		GameObject.Find ("Walls/6").transform.position = new Vector3 (0, -gridSize / 2 - 0.5f, 0);

		for (int i = 0; i < 6; i++) {
			GameObject.Find("Walls").transform.GetChild(i).transform.localScale = new Vector3(gridSize + 1, gridSize + 1, gridSize + 1);
		}

		controller = new Controller();
	}
	
	void Update () {
		// With a tracked hand, its palm normal steers. If the Leap is connected but shows no hand
		// after the first half second of the level, the game pauses.
		if (controller != null && controller.IsConnected && controller.Frame().Hands.Count > 0) {
			frame = controller.Frame();
			pitch = frame.Hands[0].PalmNormal.Pitch;
			roll = frame.Hands[0].PalmNormal.Roll;
		} else if (controller != null && Time.timeSinceLevelLoad > 0.5f && controller.IsConnected){
			gameObject.GetComponent<UIManager>().onPause();
			pitch = -1.5f;
			roll = 0f;
		} else {
			pitch = -1.5f;
			roll = 0f;
		}

		if (PlayerPrefs.GetInt ("dots") == 0 && dots.activeSelf) {
			dots.SetActive(false);
		} else if (PlayerPrefs.GetInt ("dots") == 1 && !dots.activeSelf) {
			dots.SetActive(true);
		}

		// Cells past length are about to be dropped, so any Finish-tagged object at those
		// positions is destroyed before the list is cut back.
		for (int i = length; i < chain.Count; i++) {
			foreach (GameObject toRemove in GameObject.FindGameObjectsWithTag("Finish")) {
				if (chain[i] == toRemove.transform.position) {
					Destroy(toRemove);
				}
			}
		}
		if (chain.Count > length) {
			chain.RemoveRange(length, chain.Count - length);
		}

		// A new head cell is pushed only when the rounded position changes, and a block is then
		// spawned at chain[1], the cell just left. Moving from (0,0,0) to (0,0,1) inserts (0,0,1)
		// and places a block at (0,0,0).
		if (chain.Count == 0 || chain[0] != new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z))) {
			chain.Insert(0, new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z)));
			if (chain.Count > 1) {
				Instantiate(block, chain[1], Quaternion.identity);
			}
		}

		elapsedTime += Time.deltaTime;
		// countdown holds 3 - floor(elapsedTime) from the previous frame: 3, 2 and 1 in the first
		// three seconds, then 0. The frame it first reads 0 hides the timer and plays the start
		// sound at pitch 1; forward movement begins only on later frames.
		if (countdown == 0 && timer.GetComponent<Text>().enabled) {
			timer.GetComponent<AudioSource>().pitch = 1;
			if (PlayerPrefs.GetInt ("audio") != 2) {
				timer.GetComponent<AudioSource>().Play();
			}
			timer.GetComponent<Text>().enabled = false;
		} else if (countdown <= 0) {
			transform.position += transform.TransformDirection(Vector3.forward * speed * Time.deltaTime);
		} else if (elapsedTime < 3f) {
			timer.GetComponent<Text>().text = countdown.ToString();
			// The tick replays when the current elapsedTime has crossed into a new second since
			// countdown was last computed.
			if (countdown != (3 - Mathf.FloorToInt(elapsedTime))) {
				if (PlayerPrefs.GetInt ("audio") == 0 || PlayerPrefs.GetInt ("audio") == 1) {
					timer.GetComponent<AudioSource>().Play();
				}
			}
		}
		countdown = 3 - Mathf.FloorToInt(elapsedTime);

		// When paused, steering and the camera swing are skipped, while trail bookkeeping and the
		// countdown above still run.
		if (Time.timeScale == 0) {
			return;
		}

		paused = gameObject.GetComponent<UIManager>().paused;

		bool isReady = (!isUp && !isDown && !isLeft && !isRight);

		Vector3 current = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
		// The forward step above may have carried the player into a new rounded cell since
		// chain[0] was set this frame; then, or exactly at the origin, a keyboard turn is allowed
		// again.
		if (chain[0] != current || transform.position == Vector3.zero) {
			alreadyMoved = false;
		}

		// Sensitivity 0, 1 and -1 give stickMod 2, 1.5 and 3. The stick and roll threshold is 0.25
		// * stickMod (0.5 for setting 0), and the pitch band is ±0.2 * stickMod around -1.5.
		float stickMod = 2f;
		if (PlayerPrefs.GetInt ("sensitivity") == 0) {
			stickMod = 2f;
		} else if (PlayerPrefs.GetInt ("sensitivity") == 1) {
			stickMod = 1.5f;
		} else if (PlayerPrefs.GetInt ("sensitivity") == -1) {
			stickMod = 3f;
		}
		// && binds tighter than ||, so the alreadyMoved guard covers only the key and refuses a
		// repeat of the last key direction within one cell. A D-pad press turns on its own, while
		// stick or hand tilt needs isReady and no pause. Right is checked first, so it wins when
		// several inputs hold.
		if (((alreadyMoved && lastDirection != 0) || !alreadyMoved) && Input.GetKeyDown("d") || (js.DPadRight.WasPressed || ((js.LeftStickX.Value > 0.25f * stickMod) || roll < -0.25f * stickMod) && (isReady && !paused))) {
			// The camera child's world angles are saved first so the view can swing from the old
			// heading.
			camStart = transform.GetChild(0).transform.eulerAngles;
			transform.Rotate(90*Vector3.up);
			posRound();
			isRight = true;
			lastDirection = 0;
		} else if (((alreadyMoved && lastDirection != 1) || !alreadyMoved) && Input.GetKeyDown("w") || (js.DPadUp.WasPressed || (((js.LeftStickY.Value) > 0.25f * stickMod) || pitch > (-1.5f + 0.2f * stickMod)) && (isReady && !paused))) {
			camStart = transform.GetChild(0).transform.eulerAngles;
			lastDirection = 1;
			// Vertical 0 turns upward for the up input; 1 swaps up and down.
			if (PlayerPrefs.GetInt ("vertical") == 0) {
				transform.Rotate(90*Vector3.left);
				posRound();
				isUp = true;
			} else {
				transform.Rotate(90*Vector3.right);
				posRound();
				isDown = true;
			}
		} else if (((alreadyMoved && lastDirection != 2) || !alreadyMoved) && Input.GetKeyDown("a") || (js.DPadLeft.WasPressed || (((js.LeftStickX.Value) < -0.25f * stickMod) || (roll > 0.25f * stickMod)) && (isReady && !paused))) {
			camStart = transform.GetChild(0).transform.eulerAngles;
			transform.Rotate(90*Vector3.down);
			posRound();
			isLeft = true;
			lastDirection = 2;
		} else if (((alreadyMoved && lastDirection != 3) || !alreadyMoved) && Input.GetKeyDown("s") || (js.DPadDown.WasPressed || (((js.LeftStickY.Value) < -0.25f * stickMod) || (pitch < (-1.5f - 0.2f * stickMod))) && (isReady && !paused))) {
			camStart = transform.GetChild(0).transform.eulerAngles;
			lastDirection = 3;
			if (PlayerPrefs.GetInt ("vertical") == 0) {
				transform.Rotate(90*Vector3.right);
				posRound();
				isDown = true;
			} else {
				transform.Rotate(90*Vector3.left);
				posRound();
				isUp = true;
			}
		}
		// Stick flags clear only once the stick is exactly centred and the hand is back in its
		// neutral band, so a held tilt turns once.
		if (js.LeftStickX.Value == 0 && Mathf.Abs(roll) < 0.25f * stickMod) {
			isRight = false;
			isLeft = false;
		}
		if (js.LeftStickY.Value == 0 && pitch < (-1.5f + 0.2f * stickMod) && pitch > (-1.5f - 0.2f * stickMod)) {
			isDown = false;
			isUp = false;
		}

		// The camera child eases from camStart to the player's rotation over 1/(2*speed) seconds;
		// with speed 5 that is 0.1 s.
		if (time * speed * 2 < 1) {
			time += Time.deltaTime;
			transform.GetChild(0).transform.rotation = Quaternion.Lerp(Quaternion.Euler(camStart), GameObject.Find("Player").transform.rotation, time * speed * 2f);
		}

		// Child 1 follows the head cell rather than the exact position.
		transform.GetChild(1).transform.position = chain[0];
	}

	/// <summary>
	/// Snaps position to the nearest cell and each Euler angle to a multiple of 90, clearing drift
	/// from movement and Rotate. It also marks a turn for this cell and restarts the camera swing.
	/// </summary>
	void posRound() {
		transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
		transform.rotation = Quaternion.Euler(90 * Mathf.RoundToInt(transform.eulerAngles.x / 90), 90 * Mathf.RoundToInt(transform.eulerAngles.y / 90), 90 * Mathf.RoundToInt(transform.eulerAngles.z / 90));
		alreadyMoved = true;
		time = 0;
	}

	void OnTriggerEnter (Collider other) {
		// On a Finish hit the player is placed back on chain[0], or on chain[1] when the object
		// carries BlockDestroyer. The head is then removed, UIManager gets the death and score,
		// and disabling this component and CamChanger stops their Update.
		if (other.tag == "Finish") {
			// The explosion's sound follows the audio setting by toggling its AudioSource before
			// it is instantiated.
			if (PlayerPrefs.GetInt ("audio") == 2) {
				explosion.GetComponent<AudioSource>().enabled = false;
			} else {
				explosion.GetComponent<AudioSource>().enabled = true;
			}
			Instantiate(explosion, transform.position, Quaternion.identity);
			if (other.GetComponent<BlockDestroyer>() == null) {
				transform.position = chain[0];
			} else {
				transform.position = chain[1];
			}
			Destroy(GameObject.Find("Player/Head"));
			gameObject.GetComponent<UIManager>().dead = true;
			gameObject.GetComponent<UIManager>().finalScore = score;
			gameObject.GetComponent<CamChanger>().enabled = false;
			enabled = false;
		}
		if (other.tag == "Food") {
			if (PlayerPrefs.GetInt ("audio") != 2) {
				GetComponent<AudioSource>().Play();
			}
			// Eating grows the trail cap by five cells and moves the food elsewhere.
			length += 5;
			other.GetComponent<FoodManager>().placement();
			score++;
			// Speed becomes the fourth root of speed + 1, plus 2; 15 gives 16^0.25 + 2 = 4.
			speed = Mathf.Pow(speed + 1, 0.25f) + 2;
			GameObject.Find("Canvas/GameUI/Score").GetComponent<Text>().text = "Score: " + score;
			// Confetti 0 means active, matching the options label.
			if (PlayerPrefs.GetInt ("confetti") == 0) {
				Instantiate(confetti, transform.position, Quaternion.Euler(confetti.transform.localEulerAngles + transform.rotation.eulerAngles));
			}
		}
	}
}
