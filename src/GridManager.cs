using UnityEngine;

/// <summary>
/// Grid dot that shows only while the player is 1 to 2 units away, so only the cells next to the
/// head are drawn.
/// </summary>
public class GridManager : MonoBehaviour {
	
	void Start () {
		transform.parent = GameObject.Find("Box/Grid").transform;
	}
	
	void Update () {
		// An enabled Player component means the run is still live; it is disabled on death.
		if (Vector3.Distance(GameObject.Find("Player").transform.position, transform.position) >= 1 && Vector3.Distance(GameObject.Find("Player").transform.position, transform.position) <= 2 && GameObject.Find("Player").GetComponent<Player>().enabled) {
			GetComponent<MeshRenderer>().enabled = true;
		} else {
			GetComponent<MeshRenderer>().enabled = false;
		}
	}
}
