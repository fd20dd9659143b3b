using UnityEngine;

public class UbrzanjeTest : MonoBehaviour {

	private float force = 100f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Force grows by 5 every physics step: 100 at first, 600 after 100 steps.
		GetComponent<Rigidbody2D>().AddForce(new Vector2 (0, force));
		force += 5f;
	}

}
