using UnityEngine;

public class FreezeRotation : MonoBehaviour {

	public Transform tr;
	private Transform myTransform;
	
	private Vector3 shieldPosition;
	float x,y;

    // Use this for initialization
    void Start () {
		shieldPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Follows tr in x and y every frame and keeps its own z; tr must be assigned.
		transform.position = new  Vector3(tr.position.x,tr.position.y, transform.position.z);
	}
}
