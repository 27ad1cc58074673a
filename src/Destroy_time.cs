/*
 * Destroys its game object time seconds after Start, with time set in the inspector.
 */
using UnityEngine;

public class Destroy_time : MonoBehaviour {

	public float time;
	
	void Start () {
		Destroy (gameObject, time);
	}
}
