using UnityEngine;
using PathologicalGames;

public class ChangeWorldBgd : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Takes TempBgd's material for the Background child of the main camera; both objects must
	/// exist.
	/// </summary>
	private void ChangeBgd(){

        Camera.main.transform.Find("Background").GetComponent<Renderer>().material = GameObject.Find("TempBgd").GetComponent<Renderer>().material;
    }
}
