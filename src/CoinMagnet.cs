using UnityEngine;
using PathologicalGames;

public class CoinMagnet : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Coins tagged Novcic that enter this trigger are taken as if the monkey ran into them.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		if (col.tag == "Novcic") {
			transform.parent.SendMessage ("OnTriggerEnter2D", col);
		}

	}
}
