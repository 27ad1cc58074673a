using UnityEngine;

public class FoodManager : MonoBehaviour {
	
	private Vector3 rand;
	private int gridSize;
	private bool success;
	
	void Start () {
		gridSize = GameObject.Find("Player").GetComponent<Player>().gridSize;
		placement();
	}
	
	void Update () {
		transform.GetChild(0).transform.Rotate(Vector3.one * Time.deltaTime * 20);
	}
	
	public void placement() {
		bool done = false;
		
		while (!done) {
			// Random.Range with ints excludes the upper bound, so the bound is gridSize/2 + 1 to take in
			// the top layer: with gridSize 10 each axis is -5..5.
			rand = new Vector3(Random.Range(-gridSize/2, gridSize/2 + 1), Random.Range(-gridSize/2, gridSize/2 + 1), Random.Range(-gridSize/2, gridSize/2 + 1));
			success = true;
			// Retries until the cell holds no trail block or wall; loops forever if every cell is
			// taken.
			foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("Finish")) {
				if (rand == obstacle.transform.position) {
					success = false;
					break;
				}
			}
			done = success;
		}
		transform.position = rand;
	}
}
