/*
 * Enables one of two cameras and disables the other to match the stored camera preference, 0 for
 * first person and 1 for third. Start applies it once, and Update calls change every frame so a
 * toggle made in the options menu takes effect at once. In third person, while UIManager is not
 * paused, the mouse and right stick raise or lower the third camera.
 */
using UnityEngine;
using InControl;

public class CamChanger : MonoBehaviour {

	public GameObject firstCam;
	public GameObject thirdCam;

	private InputDevice js;

	// Use this for initialization
	void Start () {
		if (InputManager.Devices.Count > 0) {
			js = InputManager.Devices[0];
		} else {
			js = InputManager.ActiveDevice;
		}

		if (PlayerPrefs.GetInt ("camera") == 0) {
			toFirst();
		} else {
			toThird();
		}
	}
	
	// Update is called once per frame
	void Update () {
		change ();

		if (PlayerPrefs.GetInt("camera") == 1 && !gameObject.GetComponent<UIManager>().paused) {
			// Mouse and stick are applied one after the other, each result clamped to a local
			// height of 3 to 9.
			thirdCam.transform.localPosition = new Vector3(thirdCam.transform.localPosition.x, Mathf.Clamp(thirdCam.transform.localPosition.y + Input.GetAxis("mouse y") / 10, 3, 9), thirdCam.transform.localPosition.z);
			thirdCam.transform.localPosition = new Vector3(thirdCam.transform.localPosition.x, Mathf.Clamp(thirdCam.transform.localPosition.y + (js.RightStickY.Value / 10), 3, 9), thirdCam.transform.localPosition.z);
		}
	}

	void toFirst() {
		thirdCam.GetComponent<Camera>().enabled = false;
		firstCam.GetComponent<Camera>().enabled = true;
	}
	void toThird() {
		firstCam.GetComponent<Camera>().enabled = false;
		thirdCam.GetComponent<Camera>().enabled = true;
	}

	public void change () {
		if (PlayerPrefs.GetInt("camera") == 0 && !firstCam.GetComponent<Camera>().enabled) {
			toFirst();
		} else if (PlayerPrefs.GetInt("camera") == 1 && firstCam.GetComponent<Camera>().enabled) {
			toThird();
		}
	}
}
