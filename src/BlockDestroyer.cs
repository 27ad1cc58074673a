/*
 * Trail block behaviour: it parents itself under the Blocks object, spawns an explosion and
 * destroys itself once the player's UIManager reports death, and in third-person mode turns
 * translucent red within 9 units of the third camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockDestroyer : MonoBehaviour {

	public GameObject explosion;
	private GameObject player;

	void Start () {
		transform.parent = GameObject.Find("Blocks").transform;
		player = GameObject.Find ("Player");
	}
	
	void Update () {
		if (player.GetComponent<UIManager>().dead) {
			Instantiate(explosion, transform.position, Quaternion.identity);
			Destroy(gameObject);
		} else if (PlayerPrefs.GetInt("camera") == 1) {
			if (Vector3.Distance(transform.position, GameObject.Find("Player/Camera/Third").transform.position) < 9) {
				GetComponent<Renderer>().material.color = new Color(1, 0, 0, 0.25f);
			} else {
				GetComponent<Renderer>().material.color = new Color(1, 0, 0, 0.75f);
			}
		}
	}
}
