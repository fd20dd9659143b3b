/*
 * Slides the transforms in obj along x with a SwipeControl's smoothed value and raises the one
 * nearest that value. Start sets the control up for the whole screen with one step per object, and
 * Update places every object each frame.
 */
using UnityEngine;

public class Example3DObj : MonoBehaviour {


	public SwipeControl swipeCtrl;
	
	private GameObject clickedOnObj;
	
	public Transform[] obj = new Transform[0];
	public float minXPos = 0;
	public float maxXPos = 3;
	
	public float xDist;
	
	private float xDistFactor;
	
	public float swipeSmoothFactor = 1; 
	
	private float rememberYPos;
	
	void Start () {
		
		xDist = maxXPos-minXPos; // distance between minXPos and maxXPos
		xDistFactor = 1/xDist; // factor to map everything between 0 and 1
		if(!swipeCtrl) swipeCtrl = gameObject.AddComponent<SwipeControl>();
		swipeCtrl.skipAutoSetup = true;
		swipeCtrl.clickEdgeToSwitch = false;
		swipeCtrl.SetMouseRect(new Rect(0,0,Screen.width,Screen.height));
		
		swipeCtrl.maxValue = obj.Length-1;
		swipeCtrl.currentValue = 0;
		swipeCtrl.startValue = 0;
		
		swipeCtrl.partWidth = Screen.width/swipeCtrl.maxValue;
		
		swipeCtrl.Setup();
		swipeSmoothFactor = 1f/swipeCtrl.maxValue;
	}

	public void setObjs(Transform[] trans)
	{
		this.obj = trans;
		for(int a = 0; a<obj.Length; a++){
			
			
			Color origColor = obj[a].GetComponent<Renderer>().material.color;
			obj[a].GetComponent<Renderer>().material.color = new Color(origColor.r, origColor.g, origColor.b, 0.2f);		
		}
    }
	void Update () {
		
		for(int a = 0; a<obj.Length; a++){
			
			
			// With minXPos 0, maxXPos 3 and four objects, spacing is 1. At smoothValue 1.5, object
			// 2 sits at x 0.5 and y 0.5*(1-0.5) = 0.25. Objects one or more steps away stay at y
			// 0.
			obj[a].position = new Vector3(minXPos + (a*(xDist*swipeSmoothFactor)) - 
				(swipeCtrl.smoothValue*(swipeSmoothFactor*xDist)),
				0.5f*(1f-Mathf.Clamp(Mathf.Abs(a-swipeCtrl.smoothValue),0f,1f)),
				obj[a].position.z);

        }
    }
}
