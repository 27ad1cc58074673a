// The start: does the engine's part for the scripts in src/. It builds the Game and Menu scenes in
// code, reads commands from standard input, one a line, plays frames and prints a status line.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using Leap;
using Object = UnityEngine.Object;
using Type = System.Type;

public static class Example {

	/// <summary>
	/// Dots go on every whole cell from -gridSize/2 to gridSize/2 on each axis, so 10 gives 11
	/// positions an axis and 11³ = 1331 dots; the same value is handed to Player.gridSize.
	/// </summary>
	const int gridSize = 10;

	/// <summary>
	/// Any argument equal to "airspace" builds the hand-sensor variant. The loop ends at the end of
	/// input or once Application.Quit has set quitting, and prints one reply for each command.
	/// </summary>
	public static void Main (string[] args) {
		start(args.Contains("airspace"), "playerprefs.txt");
		string line;
		while (!Application.quitting && (line = System.Console.ReadLine()) != null) {
			System.Console.WriteLine(command(line));
		}
	}

	public static void start (bool airspace, string prefs) {
		// With the invariant culture, number parsing and the printed status use a dot as the
		// decimal separator whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		PlayerPrefs.path = prefs;
		// The scene builders are stored here, not run. LoadLevel removes every root object and
		// then calls the builder named, here at once for Game.
		Application.levels["Game"] = () => game(airspace);
		Application.levels["Menu"] = () => menu(airspace);
		Application.LoadLevel("Game");
	}

	static GameObject add (GameObject parent, string name, params Type[] components) {
		// A new object starts at the origin with no rotation, and the parent setter keeps its
		// world pose, so a child made here also sits at local zero.
		GameObject obj = new GameObject(name, components);
		if (parent != null) {
			obj.transform.parent = parent.transform;
		}
		return obj;
	}

	// The Canvas with the hand cursor and the hidden plug-in notice, and the UIManager.
	static UIManager canvas (GameObject holder, bool airspace) {
		GameObject canvas = add(null, "Canvas");
		// Cursor must be the Canvas's first child: status reads child 0 as the hand cursor and
		// lists screens from child 1 on.
		add(canvas, "Cursor", typeof(Image), typeof(Cursor));
		// holder must already carry a UIManager; both callers create it with one.
		UIManager ui = holder.GetComponent<UIManager>();
		ui.forAirspace = airspace;
		ui.plugIn = add(canvas, "PlugIn");
		ui.plugIn.SetActive(false);
		return ui;
	}

	static void menu (bool airspace) {
		canvas(add(null, "Menu", typeof(UIManager)), airspace);
	}

	static void game (bool airspace) {
		// Prefabs sit under an inactive object, so that nothing finds or runs them.
		GameObject prefabs = add(null, "Prefabs");
		prefabs.SetActive(false);
		// Explosion has playOnAwake set, so Instantiate plays its sound on each copy. Its
		// Destroy_time time is 1.
		GameObject explosion = add(prefabs, "Explosion", typeof(Destroy_time), typeof(AudioSource));
		explosion.GetComponent<Destroy_time>().time = 1;
		explosion.GetComponent<AudioSource>().playOnAwake = true;
		// The block's half-size box keeps blocks in neighbouring cells from overlapping: at 1
		// apart, 2 × 1 is not less than 0.5 + 0.5.
		GameObject block = add(prefabs, "Block", typeof(Collider), typeof(Renderer), typeof(BlockDestroyer));
		block.tag = "Finish";
		block.GetComponent<Collider>().size = Vector3.one * 0.5f;
		block.GetComponent<BlockDestroyer>().explosion = explosion;

		// The Player object also holds the UIManager, so canvas() below finds it here.
		GameObject playerObject = add(null, "Player", typeof(Collider), typeof(Player), typeof(UIManager), typeof(CamChanger), typeof(AudioSource));
		playerObject.tag = "Player";
		playerObject.GetComponent<Collider>().size = Vector3.one * 0.5f;
		GameObject cameras = add(playerObject, "Camera");
		CamChanger camChanger = playerObject.GetComponent<CamChanger>();
		camChanger.firstCam = add(cameras, "First", typeof(Camera), typeof(MouseLook));
		camChanger.thirdCam = add(cameras, "Third", typeof(Camera));
		// The third-person camera sits 5 up and 8 back; status reports its local height as "third
		// at".
		camChanger.thirdCam.transform.localPosition = new Vector3(0, 5, -8);
		add(playerObject, "Head");

		UIManager ui = canvas(playerObject, airspace);
		// This finds the root Canvas that canvas() just made, so it has to come after that call.
		GameObject canvasObject = GameObject.Find("Canvas");
		ui.gameUI = add(canvasObject, "GameUI");
		add(ui.gameUI, "Highscore", typeof(Text));
		add(ui.gameUI, "Score", typeof(Text)).GetComponent<Text>().text = "Score: 0";
		ui.deathScreen = add(canvasObject, "Dead");
		add(ui.deathScreen, "Final Score", typeof(Text));
		ui.pauseScreen = add(canvasObject, "Pause");
		ui.optionsScreen = add(canvasObject, "Options");
		foreach (string option in new[] { "Confetti", "Camera", "Dots", "Audio", "Sensitivity", "Vertical" }) {
			add(add(ui.optionsScreen, option), "Text", typeof(Text));
		}
		ui.aboutScreen = add(canvasObject, "About");
		GameObject system = add(null, "System");
		ui.systemDeath = add(system, "Death");
		ui.systemPause = add(system, "Pause");
		ui.systemOptions = add(system, "Options");
		ui.systemAbout = add(system, "About");
		// Of the screens and System children, only GameUI and systemDeath stay active, so at start
		// status lists GameUI alone.
		foreach (GameObject hidden in new[] { ui.deathScreen, ui.pauseScreen, ui.optionsScreen, ui.aboutScreen, ui.systemPause, ui.systemOptions, ui.systemAbout }) {
			hidden.SetActive(false);
		}

		// Each wall is flat across its axis; Player.Start places and scales them.
		GameObject walls = add(null, "Walls");
		// flat[i / 2] pairs the walls: 1 and 2 are thin in z, 3 and 4 in x, 5 and 6 in y.
		Vector3[] flat = { new Vector3(1, 1, 0), new Vector3(0, 1, 1), new Vector3(1, 0, 1) };
		for (int i = 0; i < 6; i++) {
			GameObject wall = add(walls, (i + 1).ToString(), typeof(Collider));
			wall.tag = "Finish";
			wall.GetComponent<Collider>().size = flat[i / 2];
		}

		GameObject grid = add(add(null, "Box"), "Grid");
		for (int x = -gridSize / 2; x <= gridSize / 2; x++) {
			for (int y = -gridSize / 2; y <= gridSize / 2; y++) {
				for (int z = -gridSize / 2; z <= gridSize / 2; z++) {
					add(grid, "Dot", typeof(MeshRenderer), typeof(GridManager)).transform.position = new Vector3(x, y, z);
				}
			}
		}
		// Empty holder; the trail blocks are counted as its children.
		add(null, "Blocks");
		GameObject food = add(null, "Food", typeof(Collider), typeof(FoodManager));
		food.tag = "Food";
		add(food, "Model");

		Player player = playerObject.GetComponent<Player>();
		player.speed = 5;
		player.gridSize = gridSize;
		player.block = block;
		// Confetti is made under the inactive Prefabs, so it is a prefab too.
		player.confetti = add(prefabs, "Confetti", typeof(ConfettiManager));
		player.explosion = explosion;
		player.dots = grid;
		// Timer sits in GameUI, so its text shows among GameUI's labels in status.
		player.timer = add(ui.gameUI, "Timer", typeof(Text), typeof(AudioSource));
	}

	// Runs one command; an unknown one changes nothing.
	public static string command (string line) {
		// Runs of spaces count as one. An empty or blank line gives no words and is reported as
		// unknown.
		string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		// A bad number (FormatException) or a missing word (IndexOutOfRangeException) gives the
		// unknown reply instead of ending the program; other exceptions are not caught here.
		try {
			if (words.Length > 0 && run(words)) {
				return status();
			}
		} catch (System.FormatException) {
		} catch (System.IndexOutOfRangeException) {
		}
		return "unknown command: " + line;
	}

	static float number (string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static bool run (string[] words) {
		switch (words[0]) {
		case "frames":
			// "frames n" steps n frames of 0.02 s each, and a zero or negative n steps none. After
			// each frame, every pad control's WasPressed is cleared, so a "pad X" press lasts one
			// frame, like keys and buttons, which Engine.Step clears.
			for (int n = int.Parse(words[1]); n > 0; n--) {
				Engine.Step(0.02f);
				foreach (FieldInfo field in typeof(InputDevice).GetFields()) {
					((InputControl)field.GetValue(InputManager.ActiveDevice)).WasPressed = false;
				}
			}
			return true;
		case "key":
			Input.keys.Add(words[1]);
			return true;
		case "button":
			Input.buttons.Add(words[1]);
			return true;
		case "pad":
			// The control is matched by InputDevice field name, as in "pad DPadLeft"; an unknown
			// name fails.
			FieldInfo control = typeof(InputDevice).GetField(words[1]);
			if (control == null) {
				return false;
			}
			InputControl input = (InputControl)control.GetValue(InputManager.ActiveDevice);
			// With a value, the control is held at it, as in "pad LeftStickX 0.6"; without one, it
			// is pressed for one frame.
			if (words.Length > 2) {
				input.Value = number(words[2]);
			} else {
				input.WasPressed = true;
			}
			return true;
		case "axis":
			if (words.Length < 3) {
				return false;
			}
			// The value comes first and the rest is the axis name, with its spaces kept: "axis 1
			// mouse y" sets "mouse y" to 1.
			Input.axes[string.Join(" ", words.Skip(2))] = number(words[1]);
			return true;
		case "sensor":
			if (words[1] != "on" && words[1] != "off") {
				return false;
			}
			Controller.plugged = words[1] == "on";
			return true;
		case "hand":
			// "hand x y z" leaves exactly one hand, with that palm normal, and "none" leaves none.
			// A palm facing down is "hand 0 -1 0".
			Hand hand = words[1] == "none" ? null : new Hand { PalmNormal = new Vector(number(words[1]), number(words[2]), number(words[3])) };
			Controller.hands.Clear();
			if (hand != null) {
				Controller.hands.Add(hand);
			}
			return true;
		case "click":
			// The option buttons are there only on the options screen.
			MethodInfo method = typeof(UIManager).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			// && binds before ||. The click is refused if the method is missing, or if it is an
			// option button while Canvas/Options is not found. A path in Find only walks children
			// whose activeSelf is true.
			if (method == null || GameObject.Find("Canvas/Options") == null && new[] { "confetti", "cameraMode", "showDots", "audioToggle", "sensitivity", "vertical" }.Contains(words[1])) {
				return false;
			}
			method.Invoke(Object.FindObjectOfType<UIManager>(), null);
			return true;
		}
		return false;
	}

	static string cell (Vector3 v) {
		// Each coordinate is rounded to 2 places and printed without trailing zeros; adding 0.0
		// turns -0 into 0, so (-0.001, 2.999, 0.5) prints as (0, 3, 0.5).
		return "(" + string.Join(", ", new[] { v.x, v.y, v.z }.Select(f => (System.Math.Round(f, 2) + 0.0).ToString("0.##"))) + ")";
	}

	// The labels showing on an object and its active children.
	static IEnumerable<string> labels (Transform t) {
		Text text = t.GetComponent<Text>();
		// A disabled Text adds no label, but its active children are still searched. A child whose
		// own activeSelf is false is skipped together with everything below it.
		IEnumerable<string> own = text != null && text.enabled ? new[] { text.text } : new string[0];
		return own.Concat(Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf).SelectMany(labels));
	}

	public static string status () {
		// The time has two places, so two frames after a load it prints as "0.04s".
		List<string> parts = new List<string> { Application.loadedLevelName + " " + Time.timeSinceLevelLoad.ToString("0.00") + "s" };
		Player player = Object.FindObjectOfType<Player>();
		if (player != null) {
			Transform head = player.transform;
			// heading is (0, 0, 1) turned by the head's world rotation.
			parts.Add("head " + cell(head.position) + " heading " + cell(head.TransformDirection(Vector3.forward)));
			parts.Add("blocks " + Object.FindObjectsOfType<BlockDestroyer>().Length);
			parts.Add("food " + cell(GameObject.Find("Food").transform.position));
			parts.Add("speed " + player.speed.ToString("0.###"));
		}
		Transform canvas = GameObject.Find("Canvas").transform;
		// Screens start at child 1, which skips the Cursor. Only active ones are listed, each with
		// its labels, as in GameUI[Highscore: 0, Score: 0].
		IEnumerable<Transform> screens = Enumerable.Range(1, canvas.childCount - 1).Select(canvas.GetChild).Where(s => s.gameObject.activeSelf);
		parts.Add("screens " + string.Join(" ", screens.Select(s => s.gameObject.name + "[" + string.Join(", ", labels(s)) + "]")));
		if (player != null) {
			CamChanger cameras = player.GetComponent<CamChanger>();
			Transform first = cameras.firstCam.transform;
			// The first camera counts as on when its Camera is enabled; otherwise Third is
			// reported.
			parts.Add("camera " + (cameras.firstCam.GetComponent<Camera>().enabled ? "First" : "Third") + ", third at " + cameras.thirdCam.transform.localPosition.y.ToString("0.##"));
			// Dots count only when their MeshRenderer is enabled and they are live, so dots under
			// an inactive Grid don't count either.
			parts.Add("dots " + Object.FindObjectsOfType<GridManager>().Count(d => d.GetComponent<MeshRenderer>().enabled));
			parts.Add("explosions " + Object.FindObjectsOfType<Destroy_time>().Length + ", confetti " + Object.FindObjectsOfType<ConfettiManager>().Length);
			parts.Add("look " + first.localEulerAngles.x.ToString("0.#") + ", " + first.localEulerAngles.y.ToString("0.#"));
		}
		// UnityEngine.Cursor is the engine's static class, while the plain Cursor here is the
		// script in src/. "hand" means the hand cursor's Image is enabled, and "system" that the
		// system cursor is visible.
		parts.Add("cursor" + (canvas.GetChild(0).GetComponent<Image>().enabled ? " hand" : "") + (UnityEngine.Cursor.visible ? " system" : ""));
		// AudioSource.played counts every Play of an enabled source since it was last set.
		parts.Add("sounds " + AudioSource.played);
		return string.Join(" | ", parts);
	}
}
