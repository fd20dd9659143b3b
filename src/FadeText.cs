/*
 * Fades the renderer's material alpha from 1 toward 0 when Q is released, one step per frame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TextMesh))]
public class FadeText : MonoBehaviour {
	
	private TextMesh tm;

	

	// Use this for initialization
	void Start ()
	{
		tm = GetComponent<TextMesh> ();

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyUp(KeyCode.Q))
		{
            StartCoroutine(FadeOut(0.005f));
        }
	}

	IEnumerator FadeOut(float step)
	{
        
        // With step 0.005 this runs about 200 frames, so the duration depends on frame rate, and
        // the last alpha set is just above 0.
        for(float t = 0;t < 1;t+=step)
		{
			
			GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r,GetComponent<Renderer>().material.color.g,GetComponent<Renderer>().material.color.b,Mathf.Lerp(1,0, t));
		    yield return null;
        }
	}
}
