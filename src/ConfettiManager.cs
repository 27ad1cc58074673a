/*
 * Destroys its own game object three seconds after Start; Update is empty.
 */
using UnityEngine;

public class ConfettiManager : MonoBehaviour {

	void Start () {
		Destroy(gameObject, 3);
	}
	
	void Update () {
	
	}
}
