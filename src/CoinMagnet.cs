using UnityEngine;
using PathologicalGames;

public class CoinMagnet : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Coins tagged Novcic that enter this trigger are only deactivated, not destroyed.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		if (col.tag == "Novcic") {
			col.gameObject.SetActive (false);
		}

	}
}
