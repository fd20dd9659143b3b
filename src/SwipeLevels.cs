using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives a two-page level picker: drags move smoothValue, releases snap currentValue, and idle
/// frames ease smoothValue toward currentValue.
/// </summary>
public class SwipeLevels : MonoBehaviour {

	private const int SWIPE_TOLERANCE = 450; // a number of squared world units used to measure the swiping (movement of mouse or touch)

	private GameObject clickedOnObj;

	private GameObject[] arrayOfWorlds; // all worlds
	public GameObject worldPrefab; // prefab of specific world (with sounds)
	private int worldCounter; // we memorize how many worlds we already instantiated

	private int indexOfWorldFocused = -1; // we initialize that world index worldPrefab is -1, that is invalid

	private TextMesh txtTotalStatistics;

	public bool skipAutoSetup = false;

	// The width of one part (in World Units)
	public float	partWidth;

	// The start value
	public int	startValue = 0;

	// The current value
	public int	currentValue = 0;

	// The maximum value
	public int	maxValue;

	// A GUI rect in screen coordinates where the user can start swiping
	public Rect	mouseRect = new Rect(0,0,0,0);

	// Wether the control is activated or not
	public bool	controlEnabled = true;

	// Wether it listens to mouse/touch input or not
	public bool	allowInput = true;

	// Easy Editor Access
	public Rect	leftEdgeRectForClickSwitch = new Rect(0,0,0,0);
	public Rect	rightEdgeRectForClickSwitch = new Rect(0,0,0,0);

	/// <summary>
	/// if true, user can click one of the edges and switch to next or previous value
	/// </summary>
	public bool clickEdgeToSwitch	= true;

	// Draws the swipe area and pointer positions on screen
	public bool debug;

	// Maximum squared drag distance that still counts as a tap on a level
	public float MAGNITUDE_FACTOR = 200f;

	// Transformation matrix of the GUI
	public Matrix4x4 matrix = Matrix4x4.identity;

	// Private vars
	private bool		touched;
	private int			mouseStartArea	= 0;
	public float 		smoothValue;
	private float		smoothStartPos		= 0;
	private float		lastSmoothValue	= 0;
	public float		partFactor		= 1;
	private float		realtimeStamp;
	public float			xVelocity		= 0.0F;
	private int[]		fingerStartArea		= new int[5];

	public float smoothDragOffset = 0.2f; // used for determining which value the user dragged to

	public float		maxSpeed		= 20.0F;

	private float[] prevSmoothValue = new float[5]; // to determine which level to jump to when user drags the GUI representation of levels

	private Vector2 mStartPos;

	private Vector3 pos;
	private Vector2 tPos;

	void Start() {
		if(clickEdgeToSwitch && !allowInput) {
			Debug.LogWarning("You have enabled clickEdgeToSwitch, but it will not work because allowInput is disabled!", this);
		}
		if(!skipAutoSetup) {
			Setup();
		} // Run our Setup function when the scene loads if skipAutoSetup is false

		// all background music (if on) will be stopped except music played on main menu
		if(PlaySounds.musicOn) {
			if(PlaySounds.Level_Failed_Popup.isPlaying) {
				PlaySounds.Stop_Level_Failed_Popup();
			}
			if(PlaySounds.BackgroundMusic_Gameplay.isPlaying) {
				PlaySounds.Stop_BackgroundMusic_Gameplay();
			}
			if(!PlaySounds.BackgroundMusic_Menu.isPlaying) {
				PlaySounds.Play_BackgroundMusic_Menu();
			}
		}
	}

	public void Setup () {
		// Calculate the part factor
		partFactor = 1/partWidth;

		// Move object to given start location
		smoothValue = currentValue;

		if(mouseRect != new Rect(0,0,0,0))
			SetMouseRect(mouseRect);

		// Edge rects are derived only while the left one is unset. Example: mouseRect x 0, width
		// 800 gives left 0–400 and right 400–800.
		if(leftEdgeRectForClickSwitch == new Rect(0,0,0,0))
			CalculateEdgeRectsFromMouseRect();

		// An all-zero matrix cannot be inverted for tPos, so it is replaced with identity.
		if(matrix == Matrix4x4.zero) matrix = Matrix4x4.identity.inverse;
	}


	// Set the mouseRect according to given Rect
	public void SetMouseRect(Rect myRect) {
		// Set the GUI rect
		mouseRect = myRect;
	}
	public void CalculateEdgeRectsFromMouseRect() {
		CalculateEdgeRectsFromMouseRect(mouseRect);
	}
	public void CalculateEdgeRectsFromMouseRect(Rect myRect) {
		// Calculate sideRect sizes and positions
		leftEdgeRectForClickSwitch.x = myRect.x;
		leftEdgeRectForClickSwitch.y = myRect.y;
		leftEdgeRectForClickSwitch.width = myRect.width * 0.5f;
		leftEdgeRectForClickSwitch.height = myRect.height;

		rightEdgeRectForClickSwitch.x = myRect.x + (myRect.width * 0.5f);
		rightEdgeRectForClickSwitch.y = myRect.y;
		rightEdgeRectForClickSwitch.width = myRect.width * 0.5f;
		rightEdgeRectForClickSwitch.height = myRect.height;
	}
	public void SetEdgeRects(Rect leftRect, Rect rightRect) {
		leftEdgeRectForClickSwitch = leftRect;
		rightEdgeRectForClickSwitch = rightRect;
	}

	private float GetAvgValue(float[] arr){
		float val = 0f;
		for(int i = 0; i < arr.Length; ++i){
			val += arr[i];
		}
		return val/arr.Length;
	}

	private void FillArrayWithValue(float[] arr, float val){
		for(int i=0; i<arr.Length; ++i){
			arr[i] = val;
		}
	}

	private void initWorlds(){
		arrayOfWorlds = new GameObject[StagesParser.totalSets];

		for(int i = 0; i < StagesParser.totalSets; ++i){
			GameObject worldObj = Instantiate(worldPrefab) as GameObject;
			worldObj.name = worldCounter.ToString();
		}
	}

	
	// Update is called once per frame
	void Update () {
		if(!controlEnabled) return;

		// Cleared every frame so that any frame without an active drag eases toward currentValue.
		touched = false;

		if(allowInput){

			if(Input.GetKeyUp(KeyCode.Escape) && !ShopManager.otvorenShop) {
				GameObject.Find ("LifeManager").transform.parent = null; // unparent the LifeManager so it is kept on the other scene (DontDestroyOnLoad)
				Application.LoadLevel(3); // load previous scene
			}

			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				// Mouse y counts from the bottom and GUI y from the top, so it is flipped to test
				// against GUI-space rects.
				pos = new Vector3(Input.mousePosition[0], Screen.height - Input.mousePosition[1], 0); 
				// Undoes the GUI matrix that OnGUI applies, so rect tests match what is drawn.
				tPos = matrix.inverse.MultiplyPoint3x4(pos); 

				clickedOnObj = RaycastFunct(Input.mousePosition); // the object under the pointer, if any

				// clicked inside GoBack button
				if(Input.GetMouseButtonDown(0) && clickedOnObj != null && clickedOnObj.name.Equals("HolderButtonBack")) { // Mouse/Finger down - did we click inside `HolderButtonBack`?
					// Marks a press that began on the back button; only such a press triggers
					// going back on release.
					mouseStartArea = -5;
				}
				else if(Input.GetMouseButtonDown(0) && mouseRect.Contains(tPos)) { // Mouse/Finger down inside the mouseRect
					mouseStartArea = 1;
				}
				// GoBack action
				else if(Input.GetMouseButtonUp(0) && clickedOnObj != null && clickedOnObj.name.Equals("HolderButtonBack") && mouseStartArea == -5 && !LifeManager_new.shopOpened) { // Mouse/Finger up + we clicked inside 'HolderButtonBack' or touch ended + started in the correct area + the shop is closed
					if(PlaySounds.soundOn) {
						PlaySounds.Play_Button_GoBack();
					}
					GameObject.Find ("ButtonBack").GetComponent<Animation>().Play();
					
					GameObject.Find ("LifeManager").transform.parent = null; // unparent the LifeManager so it is kept on the other scene (DontDestroyOnLoad)
					Application.LoadLevel(3); // load previous scene
				}
				
				// If we started in the correct area
				if(mouseStartArea == 1) {

					// Set the touch bool - the control moves by itself if there is no finger on it
					touched	= true;

					// Put the currentValue in click offset
					if(Input.GetMouseButtonDown(0)) {
						mStartPos = tPos;
						// Offset chosen so smoothValue equals its press value at the press point.
						// Dragging right lowers it: with partFactor 0.005, a 100-unit drag from 1
						// gives 0.5.
						smoothStartPos = smoothValue + tPos.x * partFactor;
						// Seeds the history with the press value so the swipe estimate ignores
						// earlier gestures.
						FillArrayWithValue(prevSmoothValue, smoothValue);
					}	
					
					
					// Calculate the smooth value
					smoothValue = smoothStartPos - tPos.x * partFactor;

					// this is for smoothing the edges of swiping
					const float smoothEdgeOffset = 0.12f;
					// Allows 0.12 of overscroll past either end; the ease after release pulls it
					// back.
					if(smoothValue < -smoothEdgeOffset){
						smoothValue = -smoothEdgeOffset;
					} else if(smoothValue > maxValue + smoothEdgeOffset){
						smoothValue = maxValue + smoothEdgeOffset;
					}
					
					// Mouse/Finger up - we have released our finger from the mouseRect/GUI
					if(Input.GetMouseButtonUp(0)) {
						
						// We did not drag - simply tapped
						if((tPos - mStartPos).sqrMagnitude < SWIPE_TOLERANCE) {

							if ((tPos - mStartPos).sqrMagnitude < MAGNITUDE_FACTOR) { // limiting magnitude squared vector from click release is necessary because after swiping, camera can be too fast, or too slow and the user can click on one of levels not wanting to
								clickedOnObj = RaycastFunct(Input.mousePosition);

								// parse integer from clicked object and check if object name is valid
								int levelIndex;
								if(clickedOnObj != null && !LifeManager_new.shopOpened && int.TryParse(clickedOnObj.name, out levelIndex)) {

									// check if max index of worlds reached
									if(levelIndex >= 0 && levelIndex <= 9 && currentValue != 0) {
										currentValue = 0;
									} else if(levelIndex >= 10 && levelIndex <= 19 && currentValue != 1) {
										currentValue = 1;
									} else if(((levelIndex >= 0 && levelIndex <= 9) && currentValue == 0) || ((levelIndex >= 10 && levelIndex <= 19) && currentValue == 1)) {
										
										if(!StagesParser.SetsInGame[StagesParser.currSetIndex].IsLvlUnlocked(levelIndex)) {
											// clicked on locked level

											// play animation when we click on a locked level
											GameObject.Find(string.Empty + levelIndex).transform.GetChild(0).GetComponent<Animation>().Play("ClickCloseLevel");
											if(PlaySounds.soundOn) {
												PlaySounds.Play_Button_LockedLevel_Click();
											}
										} else {
											// clicked on opened level
											
											if(LifeManager_new.lifeLeft > 0) { // if he has any life left, he can start the game by clicking on already opened level
											
												// play animation when we click on an opened level
												GameObject.Find(string.Empty + levelIndex).transform.GetChild(0).GetComponent<Animation>().Play("ClickOpenLevel");
												if(PlaySounds.soundOn) {
													PlaySounds.Play_Button_OpenLevel();
												}
												
												StagesParser.currStageIndex = levelIndex; // current stage in this set is known
												
												StartCoroutine(PlayAndWaitForAnimation(GameObject.Find(string.Empty + levelIndex).transform.GetChild(0).GetComponent<Animation>(), true, 2));
											} else { // otherwise, a popup will appear telling the user to wait or to buy new lives
												GameObject.Find("LifeManager").SendMessage("NoMoreLives", true);
												// Scene 4 is the only one where the native ad is
												// hidden.
												if (Application.loadedLevel == 4) { // hide native ads if on online menu
													FacebookNativeAd.showLevels = false;
													
													GameObject.Find("Canvas/Levels/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
													GameObject.Find("Canvas/Levels/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
												}
											}
										}
									}
								}
							}
							
							// Toggle setting for clicking the edge (a tap on a level is the level's only)
							if (clickEdgeToSwitch && !(clickedOnObj != null && int.TryParse(clickedOnObj.name, out _))) {
								/// step one left in the list if click occured on left edge of the list (and we are not at the beginning of the list)
								if(leftEdgeRectForClickSwitch.Contains(tPos)) {
									currentValue -= 1;
									
									if(currentValue < 0) {
										/// we are at the beginning of the list, we can't go left
										currentValue = 0;
									}
								} else if(rightEdgeRectForClickSwitch.Contains(tPos)) {
									currentValue += 1;
									
									if(currentValue > maxValue) {
										currentValue = maxValue;
									}
								}
							}
						} else { // this happens when user SWIPED over mouseRect - we must find out to which level he swiped
							// Predicts where the swipe heads: current plus its change over the
							// last five frames. Example: 0.6 with average 0.4 predicts 0.8, which
							// is 0.8 from page 0 (over 0.2), so the page becomes 1 and xVelocity
							// 0.2. Within 0.2, the page stays and the ease returns to it.
							if( (currentValue - (smoothValue + (smoothValue - GetAvgValue(prevSmoothValue)))) > smoothDragOffset || (currentValue - (smoothValue + (smoothValue - GetAvgValue(prevSmoothValue)))) < -smoothDragOffset ) { // to detect which level we swiped
								// Round it to the nearest int
								currentValue = (int) Mathf.Round(smoothValue + (smoothValue - GetAvgValue(prevSmoothValue)));
								xVelocity = smoothValue - GetAvgValue(prevSmoothValue);
								
								// Clamp
								if(currentValue > maxValue) {
									currentValue = maxValue;
								} else if(currentValue < 0) {
									currentValue = 0;
								}
							}
						}
						
						// Reset the mouseStartArea (for the next click or swipe)
						mouseStartArea = 0;
					}
					
					// SHIFT THE SMOOTH VALUE HISTORY
					
					for(int t = prevSmoothValue.Length - 1; t > 0; --t) {
						prevSmoothValue[t] = prevSmoothValue[t - 1];
					}
					prevSmoothValue[0] = smoothValue;
				}
			}
		}
		
		// Finger is not down - smooth into next part!
		if(!touched){
			// SmoothDamp the value towards the currentValue
			smoothValue = Mathf.SmoothDamp(smoothValue, currentValue, ref xVelocity, 0.3F, maxSpeed, Time.realtimeSinceStartup - realtimeStamp);
		}
		realtimeStamp = Time.realtimeSinceStartup;
	}

	GameObject RaycastFunct(Vector3 v) {
		Ray ray = GameObject.Find("Main Camera").GetComponent<Camera>().ScreenPointToRay(v + Vector3.forward * 10);
		RaycastHit hit;
		// Only 3D colliders within 500 units are hit; null means nothing was under the pointer.
		if(Physics.Raycast(ray, out hit, 500)) {
			return hit.transform.gameObject; // the object we clicked on
		}
		
		return null;
	}
	
	void OnGUI () {
		if (debug) {
			if(Input.touchCount > 0) {
				GUI.Label(new Rect(Input.GetTouch(0).position.x + 15,Screen.height - Input.GetTouch(0).position.y - 60,200,100), "pos : " + pos + "\ntPos: " + tPos);
			}

			GUI.matrix = matrix;
			GUI.Box(mouseRect, GUIContent.none);
		}
	}

	/// <summary>
	/// Yields two frames per check, so loading waits at least two frames even for a finished
	/// animation.
	/// </summary>
	IEnumerator PlayAndWaitForAnimation(Animation animation, bool loadAnotherScene, int indexOfSceneToLoad) {
		animation.Play();

		do {
			yield return null;
			yield return null;
		} while(animation.isPlaying);

		if(loadAnotherScene) {
			GameObject.Find ("LifeManager").transform.parent = null; // unparent the LifeManager so it is kept on the other scene (DontDestroyOnLoad)
			Application.LoadLevel(indexOfSceneToLoad);
		}
	}
}
