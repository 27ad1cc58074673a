/*
 * Plays the Game scene through Example.command and checks the status line it returns, plus a few
 * values read straight from the scene, PlayerPrefs and the static counters. Before each test, the
 * constructor resets the shared static state that the commands touch and calls begin, which loads
 * a fresh Game scene and plays one frame. The helpers build on each other: run returns the status
 * of its last command, countdown plays past the start countdown, eat feeds the head once, and
 * options clicks buttons on the options screen and resumes. Each frame is 0.02 s, so 50 frames
 * make one second.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using Leap;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the start's Game scene through its commands, from a fresh PlayerPrefs file.
public class GameTests {
	/// <summary>
	/// One file in the temp folder serves every test; the constructor deletes it, so each test
	/// starts with no highscore or options saved.
	/// </summary>
	static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every one. timeScale needs
	/// resetting because pausing sets it to 0, and a new ActiveDevice drops held pad values.
	/// </summary>
	public GameTests () {
		File.Delete(prefs);
		Time.timeScale = 1;
		Input.axes.Clear();
		InputManager.ActiveDevice = new InputDevice();
		Controller.plugged = false;
		Controller.hands.Clear();
		Application.quitting = false;
		Application.isWebPlayer = false;
		UnityEngine.Cursor.visible = true;
		begin();
	}

	// Starts the program and plays its first frame with the food kept off the head, then puts the
	// food out of the way.
	static void begin (bool airspace = false) {
		Example.start(airspace, prefs);
		// The blocker has no collider but carries Finish at the origin; as
		// FoodTakesAFreeCellAnywhereInsideTheWalls shows, a Finish-tagged object keeps the food
		// off its cell.
		GameObject blocker = new GameObject("Blocker") { tag = "Finish" };
		run("frames 1");
		// Once inactive, it drops out of every lookup, since only objects active in the hierarchy
		// are found.
		blocker.SetActive(false);
		food(-5, 5, -5);
		// Sound counts in the tests start from here.
		AudioSource.played = 0;
	}

	static string run (params string[] commands) {
		string status = "";
		foreach (string command in commands) {
			status = Example.command(command);
		}
		return status;
	}

	static void food (float x, float y, float z) {
		GameObject.Find("Food").transform.position = new Vector3(x, y, z);
	}

	// Runs out the countdown: the head then stands at z 0.1 and moves 0.1 a frame.
	static string countdown () {
		// 152 frames are 3.04 s; with begin's frame, the level has run 3.06 s.
		return run("frames 152");
	}

	// Runs out the countdown, has the head eat a food two cells ahead and puts the next one out of
	// the way.
	static void eat () {
		countdown();
		food(0, 0, 2);
		// At 0.1 a frame, 13 frames carry the head from z 0.1 to 1.4, towards the food at z 2.
		run("frames 13");
		food(-5, 5, -5);
	}

	// Clicks option buttons through the pause and options screens, then resumes.
	static void options (params string[] buttons) {
		// Cancel takes effect on the next frame, which pauses; option clicks are refused unless
		// the options screen is open.
		run("button Cancel", "frames 1", "click options");
		run(buttons.Select(b => "click " + b).ToArray());
		run("click goBack", "click resume");
	}

	[Fact]
	public void RunStartPlacesWallsCountsDownThenMoves () {
		// Written before begin, which sets PlayerPrefs.path again and so reads the file anew, here
		// with highscore 7.
		PlayerPrefs.SetInt("highscore", 7);
		begin();
		// Walls sit 5.5 out, half a cell beyond the outermost dots at ±5, and are 11 across, one
		// unit for each dot row.
		Assert.Equal(new Vector3(0, 0, 5.5f), GameObject.Find("Walls/1").transform.position);
		Assert.Equal(new Vector3(-5.5f, 0, 0), GameObject.Find("Walls/3").transform.position);
		Assert.Equal(new Vector3(0, -5.5f, 0), GameObject.Find("Walls/6").transform.position);
		Assert.Equal(Vector3.one * 11, GameObject.Find("Walls/2").transform.localScale);
		// Counting begin's frame, 2, 52 and 102 frames played show the countdown at 3, 2 and 1.
		Assert.Contains("GameUI[Highscore: 7, Score: 0, 3]", run("frames 1"));
		Assert.Contains("GameUI[Highscore: 7, Score: 0, 2]", run("frames 50"));
		Assert.Contains("GameUI[Highscore: 7, Score: 0, 1]", run("frames 50"));
		Assert.Equal(2, AudioSource.played);
		// After 152 frames, or 3.04 s, the countdown label is gone and the head is still at the
		// origin; ten more frames move it one cell.
		Assert.Contains("head (0, 0, 0) heading (0, 0, 1) | blocks 0 | food (-5, 5, -5) | speed 5 | screens GameUI[Highscore: 7, Score: 0] ", run("frames 50"));
		Assert.Equal(3, AudioSource.played);
		Assert.Contains("head (0, 0, 1) heading (0, 0, 1)", run("frames 10"));
	}

	[Fact]
	public void TrailKeepsABlockOnEachCellUpToTheLength () {
		countdown();
		// Two right turns send the head back along -z. Ten blocks remain; the cell at z 2 is free
		// again while z 3 is still taken.
		Assert.Contains("head (4, 0, -2.9) heading (0, 0, -1) | blocks 10", run("frames 29", "key d", "frames 40", "key d", "frames 60"));
		Transform blocks = GameObject.Find("Blocks").transform;
		Vector3[] cells = Enumerable.Range(0, blocks.childCount).Select(i => blocks.GetChild(i).position).ToArray();
		Assert.Equal(10, cells.Length);
		Assert.Contains(new Vector3(0, 0, 3), cells);
		Assert.DoesNotContain(new Vector3(0, 0, 2), cells);
	}

	[Fact]
	public void KeyboardTurnsAboutTheHeadsOwnAxes () {
		Assert.Contains("heading (1, 0, 0)", run("key d", "frames 1"));
		Assert.Contains("heading (0, 0, 1)", run("key a", "frames 1"));
		Assert.Contains("heading (0, 1, 0)", run("key w", "frames 1"));
		Assert.Contains("heading (0, 0, 1)", run("key s", "frames 1"));
		options("vertical");
		Assert.Contains("heading (0, -1, 0)", run("key w", "frames 1"));
	}

	[Fact]
	public void GamepadTurnsOncePerPressOrStickPush () {
		Assert.Contains("heading (-1, 0, 0)", run("pad DPadLeft", "frames 1"));
		// Holding the stick for three frames turns once, from -x to +z.
		Assert.Contains("heading (0, 0, 1)", run("pad LeftStickX 0.6", "frames 3"));
		// Going back to 0 first lets the next push turn again.
		Assert.Contains("heading (1, 0, 0)", run("pad LeftStickX 0", "frames 1", "pad LeftStickX 0.6", "frames 1"));
		Assert.Contains("heading (0, 1, 0)", run("pad LeftStickX 0", "frames 1", "pad LeftStickY 0.6", "frames 1"));
	}

	[Fact]
	public void HandTurnsAndPausesWhenItIsGone () {
		run("sensor on", "hand 0 -1 0", "frames 1");
		// hand 0 -1 0 is a palm facing down, with Pitch -π/2 and Roll 0 by the Leap formulas, and
		// the heading stays as it is.
		Assert.Contains("heading (0, 0, 1)", run("frames 1"));
		// (-1, -1, 0) gives Roll atan2(-1, 1) = -45°, and the heading turns to +x.
		Assert.Contains("heading (1, 0, 0)", run("hand -1 -1 0", "frames 1"));
		// (0, -1, -1) gives Pitch atan2(-1, 1) = -45°, 45° up from palm down, and the heading
		// turns to +y.
		Assert.Contains("heading (0, 1, 0)", run("hand 0 -1 -1", "frames 2"));
		Assert.Contains("screens GameUI", run("hand none", "frames 1"));
		// The pause comes within 20 frames, or 0.4 s, after the hand is gone, not on the next
		// frame.
		Assert.Contains("screens Pause[]", run("frames 20"));
	}

	[Fact]
	public void EatingScoresGrowsAndMovesTheFood () {
		countdown();
		food(0, 0, 2);
		string eaten = run("frames 13");
		Assert.Contains("GameUI[Highscore: 0, Score: 1]", eaten);
		Assert.Contains("speed 3.565", eaten);
		Assert.Contains("confetti 1", eaten);
		// The countdown alone makes three sounds, so eating adds one.
		Assert.Equal(4, AudioSource.played);
		Vector3 cell = GameObject.Find("Food").transform.position;
		Assert.NotEqual(new Vector3(0, 0, 2), cell);
		Assert.All(new[] { cell.x, cell.y, cell.z }, c => Assert.InRange(c, -5, 5));
		food(-5, 5, -5);
		// Without food the trail stays at ten blocks; one food makes it 12, and by then the
		// confetti is gone.
		string longer = run("frames 38", "key d", "frames 57", "key d", "frames 61");
		Assert.Contains("blocks 12", longer);
		Assert.Contains("confetti 0", longer);
	}

	[Fact]
	public void DeathOnAWallSavesTheNewHighscoreAndExplodesTheTrail () {
		eat();
		string dead = run("frames 67");
		Assert.Contains("head (0, 0, 5)", dead);
		Assert.Contains("screens Dead[New Highscore: 1]", dead);
		Assert.Contains("blocks 0", dead);
		Assert.Equal(1, PlayerPrefs.GetInt("highscore"));
		// A path in Find only walks active children, so null means Head was removed or
		// deactivated.
		Assert.Null(GameObject.Find("Player/Head"));
		Assert.False(GameObject.Find("Player").GetComponent<Player>().enabled);
		Assert.False(GameObject.Find("Player").GetComponent<CamChanger>().enabled);
		// 60 frames are 1.2 s, past the explosions' Destroy_time time of 1.
		Assert.Contains("explosions 0", run("frames 60"));
	}

	[Fact]
	public void CancelAndAction2PauseAndResume () {
		string paused = run("button Cancel", "frames 1");
		Assert.Contains("screens Pause[]", paused);
		Assert.Contains("cursor system", paused);
		Assert.Equal(0, Time.timeScale);
		// The Cancel frame still ran at scale 1 before pausing, so the clock reads 0.02 + 0.02 =
		// 0.04 s; at timeScale 0 the 152 frames add nothing and the head stays put.
		Assert.Contains("Game 0.04s | head (0, 0, 0)", countdown());
		Assert.Contains("screens GameUI", run("pad Action2", "frames 1"));
		Assert.Equal(1, Time.timeScale);
		run("button Cancel", "frames 1", "click options");
		// Cancel on the options screen goes back to the pause screen.
		Assert.Contains("screens Pause[]", run("button Cancel", "frames 1"));
	}

	[Fact]
	public void OptionsCycleAndPersistIntoTheNextRun () {
		run("button Cancel", "frames 1");
		Assert.Contains("Options[Active, First Person, Disabled, Active, Medium, Standard]", run("click options"));
		Assert.Contains("Options[Disabled, Third Person, Active, Sound FX, High, Inverted]", run("click confetti", "click cameraMode", "click showDots", "click audioToggle", "click sensitivity", "click vertical"));
		// Audio moves on to Disabled and sensitivity to Low; begin then reloads the scene, and the
		// labels come back from the prefs file.
		run("click audioToggle", "click sensitivity");
		begin();
		run("button Cancel", "frames 1");
		Assert.Contains("Options[Disabled, Third Person, Active, Disabled, Low, Inverted]", run("click options"));
		Assert.Contains("Options[Active, First Person, Disabled, Active, Medium, Standard]", run("click confetti", "click cameraMode", "click showDots", "click audioToggle", "click sensitivity", "click vertical"));
	}

	[Fact]
	public void AboutScreenAndBack () {
		run("button Cancel", "frames 1");
		Assert.Contains("screens About[] ", run("click about"));
		Assert.Contains("screens Pause[] ", run("click aboutBack"));
		run("click about");
		Assert.Contains("screens Pause[] ", run("button Cancel", "frames 1"));
	}

	[Fact]
	public void ReplayMenuAndQuit () {
		// replay loads Game again, and timeSinceLevelLoad starts again at 0.
		Assert.StartsWith("Game 0.00s", run("frames 20", "click replay"));
		string menu = run("frames 1", "button Cancel", "frames 1", "click menu");
		Assert.StartsWith("Menu 0.00s", menu);
		// Leaving the pause screen for the menu puts timeScale back to 1.
		Assert.Equal(1, Time.timeScale);
		Assert.StartsWith("Game 0.02s", run("click replay", "frames 1"));
		run("click quit");
		Assert.True(Application.quitting);
	}

	[Fact]
	public void CamerasFollowTheOptionAndTheThirdRisesWithinItsClamp () {
		options("cameraMode");
		// Starting from 5, the third camera rises to 9 over 50 frames of "mouse y" at 1 and stops
		// there.
		Assert.Contains("camera Third, third at 9", run("axis 1 mouse y", "frames 50"));
		run("axis 0 mouse y", "frames 101");
		Assert.Contains("head (0, 0, 1.1)", run("frames 10"));
		Renderer block = GameObject.Find("Blocks").transform.GetChild(0).GetComponent<Renderer>();
		// In the third-person view a trail block's alpha follows the camera height: 0.75 at 9 and
		// 0.25 at 3.
		Assert.Equal(0.75f, block.material.color.a);
		Assert.Contains("third at 3", run("axis -1 mouse y", "pad RightStickY -1", "frames 35"));
		Assert.Equal(0.25f, block.material.color.a);
	}

	[Fact]
	public void DotsShowNextToTheHead () {
		options("showDots");
		// With dots on, only 32 of the 1331 show, the ones near the head at the origin.
		Assert.Contains("dots 32", run("frames 2"));
	}

	[Fact]
	public void MouseAndStickTurnTheFirstCamera () {
		Assert.Contains("look 0, 15", run("axis 0.5 Mouse X", "axis 0.5 Horizontal2", "frames 1"));
		// 300° is -60° in the 0..360 range that localEulerAngles gives.
		Assert.Contains("look 300, 15", run("axis 0 Mouse X", "axis 0 Horizontal2", "axis 1 Vertical2", "frames 10"));
	}

	[Fact]
	public void HandSensorBuildShowsThePlugInNoticeAndTheHandCursor () {
		begin(true);
		string unplugged = run("frames 1");
		// PlugIn is the Canvas's second child, so it is listed before Pause.
		Assert.Contains("screens PlugIn[] Pause[] ", unplugged);
		Assert.Contains("cursor hand", unplugged);
		Assert.Contains("screens Pause[] ", run("sensor on", "frames 1", "button Cancel", "frames 1"));
		string resumed = run("hand 0 -1 0", "button Cancel", "frames 1");
		Assert.Contains("screens GameUI", resumed);
		Assert.DoesNotContain("cursor hand", resumed);
		Assert.Contains("cursor hand", run("frames 220"));
	}

	[Fact]
	public void EqualingTheHighscoreIsNoNewHighscore () {
		PlayerPrefs.SetInt("highscore", 1);
		begin();
		eat();
		// Equalling the highscore shows Final Score rather than New Highscore, and the saved value
		// stays 1.
		Assert.Contains("screens Dead[Final Score: 1]", run("frames 67"));
		Assert.Equal(1, PlayerPrefs.GetInt("highscore"));
	}

	[Fact]
	public void SensitivitySetsTheStickAndHandThresholds () {
		Assert.Contains("heading (0, 0, 1)", run("pad LeftStickX 0.4", "frames 1"));
		run("pad LeftStickX 0");
		options("sensitivity");
		Assert.Contains("heading (1, 0, 0)", run("pad LeftStickX 0.4", "frames 1"));
		run("pad LeftStickX 0", "sensor on", "hand -0.7 -1 0", "frames 1");
		// After the first sensitivity click, palm normal (-0.7, -1, 0), a Roll of about -35°,
		// turns the head, just as LeftStickX 0.4 now does.
		Assert.Contains("heading (0, 0, -1)", run("hand 0 -1 0", "frames 1", "hand -0.7 -1 0", "frames 1"));
		run("hand 0 -1 0");
		options("sensitivity");
		// After the second click, the same tilt no longer turns the head.
		Assert.Contains("heading (0, 0, -1)", run("hand -0.7 -1 0", "frames 1"));
	}

	[Fact]
	public void KeyboardTurnsOnceInACellForOneDirection () {
		countdown();
		Assert.Contains("heading (1, 0, 0)", run("frames 9", "key d", "frames 1"));
		// A second d in the same cell doesn't turn again; one cell on, after 10 more frames, it
		// does.
		Assert.Contains("heading (1, 0, 0)", run("key d", "frames 1"));
		Assert.Contains("heading (0, 0, -1)", run("frames 10", "key d", "frames 1"));
	}

	[Fact]
	public void TrailHitPutsTheHeadBackOneCell () {
		countdown();
		string dead = run("frames 9", "key d", "frames 10", "key d", "frames 10", "key d", "frames 10");
		// Three right turns a cell apart bring the head back into its own trail, and it is
		// reported one cell back, at (1, 0, 1).
		Assert.Contains("head (1, 0, 1)", dead);
		Assert.Contains("screens Dead[", dead);
	}

	[Fact]
	public void FoodTakesAFreeCellAnywhereInsideTheWalls () {
		FoodManager manager = GameObject.Find("Food").GetComponent<FoodManager>();
		// Over 100 placements, the food lands at least once on x 5, the outermost cell.
		Assert.Contains(Enumerable.Range(0, 100).Select(i => { manager.placement(); return manager.transform.position.x; }), x => x == 5);
		for (int x = -5; x <= 5; x++) {
			for (int y = -5; y <= 5; y++) {
				for (int z = -5; z <= 5; z++) {
					new GameObject("Taken") { tag = "Finish" }.transform.position = new Vector3(x, y, z);
				}
			}
		}
		// Find returns the first Taken made, the one at (-5, -5, -5); hiding it leaves its cell as
		// the only free one.
		GameObject.Find("Taken").SetActive(false);
		manager.placement();
		Assert.Equal(new Vector3(-5, -5, -5), manager.transform.position);
	}

	[Fact]
	public void QuitInAWebPlayerOpensThePagesFolder () {
		Application.isWebPlayer = true;
		Application.absoluteURL = "https://example.org/games/snake/index.html";
		run("click quit");
		Assert.Equal("https://example.org/games/", Application.openedURL);
		Assert.False(Application.quitting);
	}

	[Fact]
	public void CancelIsIgnoredOnTheDeathScreen () {
		countdown();
		// 60 frames after the countdown carry the head past the wall at z 5, so it is already dead
		// when Cancel comes.
		Assert.Contains("screens Dead[", run("frames 60", "button Cancel", "frames 1"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void DotsHideWhenTheRunEnds () {
		options("showDots");
		countdown();
		Assert.Contains("dots 0", run("frames 60"));
	}

	[Fact]
	public void AudioOffSilencesEverySound () {
		// Two audio clicks go from Active to Sound FX to Disabled, as the option labels show.
		options("audioToggle", "audioToggle");
		eat();
		Assert.Contains("screens Dead[New Highscore: 1]", run("frames 67"));
		Assert.Equal(0, AudioSource.played);
	}
}
