using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hand-sensor cursor on the canvas, shown on the pause and death screens of the hand-sensor build.
/// </summary>
public class Cursor : MonoBehaviour {

	public void showCursor (bool show) {
		GetComponent<Image>().enabled = show;
	}
}
