/*
 * Runs one gameplay level's HUD and popups. Awake looks up scene objects by name, hides the pause,
 * failed and win screens, sizes the camera by aspect ratio and parents the HUD holders to the
 * camera. Update turns each mouse press and release into a collider name through RaycastFunction,
 * and it acts only when both name the same object, dispatching to start, pause, restart, menu,
 * next-level, rate and like handlers. Pause is held in Time.timeScale (0 paused, 1 running)
 * together with the static pauseEnabled flag. Coroutines wait on button and panel animations
 * through the shared animationDone flag, and scene loads are deferred through the command delegate
 * until a button animation ends. ShowWinScreen reveals stars, then WaitForSave waits for
 * StagesParser.saving before enabling the win buttons and reporting the level to the Android
 * activity.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Text;

/// <summary>
/// Works as a MonoBehaviour placed on the object that owns the "_GUI" and "WORLD UNLOCKED TURBO
/// HOLDER" children, since Awake, ShowWinScreen and UnlockWorld reach them through transform.Find.
/// </summary>
public class Manage : MonoBehaviour
{
    /// <summary>
    /// Set by waitForStars to 1, 2 or 3 from the coin count of the finished level; it stays 0 until
    /// the win screen starts its star reveal.
    /// </summary>
    [HideInInspector]
    public int starsGained = 0;

    /// <summary>
    /// Start prompt shown at level load; a tap on the collider named "GO screen" or the Space key
    /// hides it and starts the run.
    /// </summary>
    public GameObject goScreen;
    public GameObject goScreen2;

    /// <summary>
    /// Static, so it outlives a scene reload; Awake sets it back to 0 so each level counts from
    /// zero, and CoinAdded raises it by 1, or by 2 with double coins.
    /// </summary>
    public static int coinsCollected = 0;

    private GameObject player;
    /// <summary>
    /// Its state and runAnimationSpeed are set when the GO screen is dismissed; DupliSkok is
    /// cleared there on one tutorial build.
    /// </summary>
    private MonkeyController2D playerController;

    /// <summary>
    /// Reparented to the main camera in Awake so the pause button stays in the same place on screen
    /// as the camera moves.
    /// </summary>
    private Transform pauseButton;
    private Transform coinsHolder;
    private TextMesh coinsCollectedText;

    private GameObject pauseScreenHolder;
    private GameObject Win_CompletedScreenHolder;
    private GameObject FailedScreenHolder;
    private GameObject Win_ShineHolder;
    /// <summary>
    /// The three win stars are hidden in Awake and switched on one by one by waitForStars.
    /// </summary>
    private GameObject star1, star2, star3;

    /// <summary>
    /// Only the clips' names are used; they are played on the pause screen's first child when the
    /// pause panel opens and closes.
    /// </summary>
    public AnimationClip showPauseAnimation, dropPauseAnimation;
    
    /// <summary>
    /// Shared completion flag for every animation coroutine here; each waiter sets it back to false
    /// after its wait so the next waiter starts from false.
    /// </summary>
    private bool animationDone;
    /// <summary>
    /// Scene change queued by a win or failed button; DoAfterAnimation reads the field only after
    /// the button animation stops, so the last value assigned before that moment is the one that
    /// runs.
    /// </summary>
    private System.Action command;

    /// <summary>
    /// Collider name under the pointer at press; string.Empty when the ray hit nothing. A release
    /// only acts when releasedItem equals it.
    /// </summary>
    private string clickedItem;
    private string releasedItem;

    /// <summary>
    /// Component on this same object; waitForStars calls its GoBack after the stars are shown.
    /// </summary>
    private SetRandomStarsManager starManager;

    // POWER-UPS
    [HideInInspector]
    public bool PowerUp_doubleCoins = false;
    [HideInInspector]
    public bool PowerUp_shield = false;
    /// <summary>
    /// Child of the player found in Awake; ApplyPowerUp(1) switches it on and nothing here switches
    /// it off.
    /// </summary>
    private GameObject coinMagnet;
    /// <summary>
    /// Found while active in Awake, then hidden until ApplyPowerUp(3) shows it; ApplyPowerUp(-3)
    /// hides it again.
    /// </summary>
    private GameObject shield;

    // PAUZA TASTER
    public static bool pauseEnabled = false;

    /// <summary>
    /// Wall-clock deadline used by continueCountdown, which cannot rely on scaled time while the
    /// game is paused.
    /// </summary>
    private DateTime timeToShowNextElement;

    // ZIVOTI
    private TextMesh vremeText;
    /// <summary>
    /// Looked up in Awake along with zivotiText2; continueCountdown writes only to vremeText.
    /// </summary>
    private TextMesh zivotiText;
    private TextMesh zivotiText2;

    /// <summary>
    /// Root of the shared popup that holds the rate, video and like sections; each section is
    /// switched on or off under it as needed.
    /// </summary>
    private Transform rateHolder;
    /// <summary>
    /// Counts Yes presses on the rate section: 0 means the first Yes has not been pressed, any
    /// higher value means the next Yes tries to open the store page. It is reset to 0 when the
    /// popup is closed with No or the back key.
    /// </summary>
    private int kliknuoYes = 0;

    /// <summary>
    /// Scale of the object at press time, restored on release; with pressedItem it tracks one
    /// pressed object at a time.
    /// </summary>
    private Vector3 originalScale;
    /// <summary>
    /// Set to true only by skloniRate; until then the watch Yes button does nothing.
    /// </summary>
    private bool nemaReklame = false;
    /// <summary>
    /// Last object recorded at press; it stays set after release, so a later release restores scale
    /// on this object.
    /// </summary>
    private GameObject pressedItem;
	/// <summary>
	/// 1 or 2 records which like button was pressed; iskljuciLajkovanuStranicu reads it, and 0
	/// means none.
	/// </summary>
	private int liked;
    Transform canvas;
    /// <summary>
    /// True only when the level name contains "Tutorial" and no "Canvas" object exists; every
    /// native ad lookup under "Canvas" that checks this flag is skipped when it is true.
    /// </summary>
    bool tutorialLevel;
    int i;

    /// <summary>
    /// Runs once per level load. GameObject.Find only returns active objects, so every holder is
    /// found first and hidden afterwards; reordering a SetActive(false) above its Find would make
    /// that Find return null.
    /// </summary>
    void Awake()
    {
        if (Application.loadedLevelName.Contains("Tutorial"))
        {
            tutorialLevel = true;
        }
        // A scene with a Canvas is always treated as a normal level, even if its name contains
        // "Tutorial".
        if(GameObject.Find("Canvas") != null)
        {
            canvas = GameObject.Find("Canvas").transform;
            tutorialLevel = false;
        }

        // Both GO screens are switched on here, whatever state they were saved in, so each level
        // starts at the prompt.
        goScreen.SetActive(true);
        goScreen2.SetActive(true);
        starManager = GetComponent<SetRandomStarsManager>();
        player = GameObject.FindGameObjectWithTag("Monkey");
        playerController = player.GetComponent<MonkeyController2D>();
        coinsCollectedText = GameObject.Find("CoinsGamePlayText").GetComponent<TextMesh>();
        pauseButton = GameObject.Find("HolderPause").transform;
		coinsHolder = GameObject.Find("HolderCoinsBar").transform;
        // The LifeManager is scaled up and reparented under the coins bar at a fixed local offset,
        // so once coinsHolder is parented to the camera the life display moves with the HUD. Each
        // scene change below first sets its parent back to null, undoing this reparenting.
        GameObject.Find("LifeManager").transform.localScale = Vector3.one * 1.2f;
        // Paths are full hierarchy paths; renaming any object along them makes Find return null
        // and the GetComponent call throw.
        zivotiText = GameObject.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1").GetComponent<TextMesh>();
        zivotiText2 = GameObject.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber2").GetComponent<TextMesh>();
        vremeText = GameObject.Find( "LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/TextLifeClock").GetComponent<TextMesh>();
        GameObject.Find("LifeManager").SendMessage("ToggleExtension", false);
        GameObject.Find("LifeManager").transform.parent = GameObject.Find("HolderCoinsBar").transform;
        GameObject.Find("LifeManager").transform.localPosition = new Vector3(2.3f, -3f, 0f);
        pauseScreenHolder = GameObject.Find("HolderPauseScreen");
        FailedScreenHolder = GameObject.Find("HolderFailed");
        Win_CompletedScreenHolder = GameObject.Find("HolderCompleted_Win");
        Win_ShineHolder = GameObject.Find("HolderShine_Win");
        star1 = GameObject.Find("HolderStar1");
        star2 = GameObject.Find("HolderStar2");
        star3 = GameObject.Find("HolderStar3");
        // Stars start hidden and are revealed only by waitForStars after a win.
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);

        // transform.Find also finds inactive children, so the magnet may be saved inactive; the
        // shield, found with GameObject.Find, must be active in the scene when it loads.
        coinMagnet = player.transform.Find("CoinMagnet").gameObject;
        shield = GameObject.Find("Shield");
        shield.SetActive(false);

        // The same sortingLayerID is given to every text renderer in the HUD and popups, and to
        // each text's shadow child, so text and shadow are drawn in one sorting layer.
        GameObject.Find("PauseLevelText").GetComponent<Renderer>().sortingLayerID = 1;
        GameObject.Find("FailedLevelText").GetComponent<Renderer>().sortingLayerID = 1;
        GameObject.Find("CompletedText").GetComponent<Renderer>().sortingLayerID = 1;
        
        GameObject.Find("CoinsGamePlayText").GetComponent<Renderer>().sortingLayerID = 1;
        GameObject.Find("CompletedCoinsTextUp").GetComponent<Renderer>().sortingLayerID = 1;
        GameObject.Find("CompletedCoinsTextUp2").GetComponent<Renderer>().sortingLayerID = 1;
        // The popup is found while active and then hidden; its children are still reached later
        // through rateHolder.Find, which does not need them to be active.
        rateHolder = GameObject.Find("RateHolder").transform;
        rateHolder.gameObject.SetActive(false);

        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonNO/RateNOText").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonNO/RateNOText/senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText/senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText1").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText1/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText2").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText2/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text1").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text1/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/GetFreeCoinsText").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/GetFreeCoinsText/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/WatchButtonNO/WatchNOText").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/WatchButtonNO/WatchNOText/senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/WatchButtonYES/WatchYESText").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/WatchButtonYES/WatchYESText/senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/TotalCoinsBar/TotalCoinsText/TotalCoinsTextsenka").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/TotalCoinsBar/TotalCoinsText").GetComponent<Renderer>().sortingLayerID = 1;
        
        
        
        //FACEBOOK
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/GetFreeCoinsText").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/GetFreeCoinsText/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/Text1").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/Text1/Senka").GetComponent<Renderer>().sortingLayerID = 1;
        
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/TotalCoinsBar/TotalCoinsText/TotalCoinsTextsenka").GetComponent<Renderer>().sortingLayerID = 1;
        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/TotalCoinsBar/TotalCoinsText").GetComponent<Renderer>().sortingLayerID = 1;

		// PlayerPrefs keep a like across sessions, so a button already used in an earlier session
		// loads with its collider off and its Disabled overlay shown.
		if(PlayerPrefs.HasKey("LikeBananaIsland") == true)
		{
			rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeBananaIsland_button").GetComponent<Collider>().enabled = false;
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeBananaIsland_button/Disabled").GetComponent<Renderer>().enabled = true;
		}
		if(PlayerPrefs.HasKey("LikeZenvirix") == true)
		{
			rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeZenvirix_button").GetComponent<Collider>().enabled = false;
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeZenvirix_button/Disabled").GetComponent<Renderer>().enabled = true;
		}

        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/CompletedText").GetComponent<Renderer>().sortingLayerID = 1;
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/CompletedText/CompletedTextShadow").GetComponent<Renderer>().sortingLayerID = 1;
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/LevelText").GetComponent<Renderer>().sortingLayerID = 1;
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/LevelText/LevelShadow").GetComponent<Renderer>().sortingLayerID = 1;
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/NumberText").GetComponent<Renderer>().sortingLayerID = 1;
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/NumberText/NumberShadow").GetComponent<Renderer>().sortingLayerID = 1;

        // Hidden only now, after every child of these holders has been looked up above.
        pauseScreenHolder.SetActive(false);
        FailedScreenHolder.SetActive(false);
        Win_CompletedScreenHolder.SetActive(false);
        Win_ShineHolder.SetActive(false);


        // Wider screens get a smaller orthographic size: aspect 1.333 (4:3) gives 18, 1.777 (16:9)
        // gives 15, and exactly 1.5 gives 16.5.
        if (Camera.main.aspect < 1.5f)
        {
            Camera.main.orthographicSize = 18f;
        }
        else if(Camera.main.aspect > 1.5f)
        {
            Camera.main.orthographicSize = 15f;
        }
        else
        {
            Camera.main.orthographicSize = 16.5f;
        }

        // Viewport (1, 0.88) is the right edge 12% below the top, and (0, 0.88) the left edge at
        // that height; the pause button and coins bar keep their own z.
        if (Camera.main.aspect >= 1.77f)
        {
            pauseButton.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.one).x, Camera.main.ViewportToWorldPoint(Vector3.one - Vector3.up * 0.12f).y, pauseButton.position.z);
            coinsHolder.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.zero).x, Camera.main.ViewportToWorldPoint(Vector3.one - Vector3.up * 0.12f).y, coinsHolder.position.z);
        }
        else
        {
            pauseButton.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.one).x, Camera.main.ViewportToWorldPoint(Vector3.one - Vector3.up * 0.12f).y, pauseButton.position.z);
            coinsHolder.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.zero).x, Camera.main.ViewportToWorldPoint(Vector3.one - Vector3.up * 0.12f).y, coinsHolder.position.z);
        }

        // Only z is changed on the coins bar and the life holder, setting their depth while
        // keeping their x and y.
        coinsHolder.Find("CoinsBar").localPosition = new Vector3(coinsHolder.Find("CoinsBar").localPosition.x, coinsHolder.Find("CoinsBar").localPosition.y, 6.15f);
        Transform holder = GameObject.Find("LifeManager/LifeMenagerAnimationHolder/HolderLife").transform;
        holder.localPosition = new Vector3(holder.localPosition.x, holder.localPosition.y, 6.5f);
        // After this the HUD moves with the camera; the GO screens are detached again when the run
        // starts.
        pauseButton.parent = Camera.main.transform;
        coinsHolder.parent = Camera.main.transform;
        // The GO screen is centred on the camera, and goScreen2 sits 0.1 to the right and 1 unit
        // further along z.
        goScreen.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, goScreen.transform.position.z);
        goScreen2.transform.position = goScreen.transform.position + new Vector3(0.1f, 0f, 1f);
        goScreen.transform.parent = Camera.main.transform;
        goScreen2.transform.parent = Camera.main.transform;

        // Gameplay music starts only when music is on, and a failed-level popup sound still
        // playing from the previous scene is stopped.
        if (PlaySounds.musicOn)
        {
            PlaySounds.Play_BackgroundMusic_Gameplay();
            if (PlaySounds.Level_Failed_Popup.isPlaying)
            {
                PlaySounds.Stop_Level_Failed_Popup();
            }

        }
        // Both fields are static, so they keep their values across scene loads; resetting them
        // here keeps a new level from starting with the last level's coins or with pause enabled.
        coinsCollected = 0;

        pauseEnabled = false;
    }
	
    void Start ()
    {
        // Calls the CMS singleton with banner id 1 once the scene has started.
        ZenvirixCMS.Instance.IsBannerAvailable(1);
    }

	/// <summary>
	/// Keyboard and mouse handling per frame. The same press can reach both the key block and the
	/// mouse block in one frame, since they are separate if statements.
	/// </summary>
	void Update()
    {

        // Space does the same as tapping the GO screen, minus the level report;
        // goScreen.activeSelf limits it to the single frame before the screen is hidden.
        if (Input.GetKeyDown(KeyCode.Space) && goScreen.activeSelf)
        {
            // GO
            Time.timeScale = 1f;
            // Detached from the camera before being hidden, so they no longer follow it.
            goScreen.transform.parent = transform;
            goScreen2.transform.parent = transform;
            goScreen.SetActive(false);
            goScreen2.SetActive(false);
            playerController.runAnimationSpeed = 1.25f;
            playerController.state = MonkeyController2D.State.running;
            // A scene object named "PrinceGorilla" with an Animator must exist or this line
            // throws.
            GameObject.Find("PrinceGorilla").GetComponent<Animator>().SetBool("Run", true);
            pauseEnabled = true;
            if (PlaySounds.soundOn)
            {
                PlaySounds.Play_Run();
            }
        }
        else if (Input.GetKeyUp(KeyCode.Escape) && !ShopManager.otvorenShop)
        {
            // Proveravamo android back-button:
            if (pauseEnabled)
            {
                // Button Back Pause
                if (PlaySounds.soundOn)
                {
                    // The back key opens or closes the pause panel only while pauseEnabled is true
                    // and ShopManager.otvorenShop is false.
                    PlaySounds.Play_Button_Pause();
                }

                pauseScreenHolder.transform.position = new Vector3(Camera.main.transform.position.x,
                    Camera.main.transform.position.y,
                    pauseScreenHolder.transform.position.z);
                pauseScreenHolder.SetActive(true);
                // Money is written to PlayerPrefs and saved on every pause toggle, so a quit from
                // the pause panel keeps the coins counted so far.
                PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
                PlayerPrefs.Save();

                // Time.timeScale is the pause toggle: 1 means running, so this pauses; any other
                // value means already paused, so the else branch closes the panel.
                if (Time.timeScale == 1f)
                {
                    Time.timeScale = 0f;
                    // StopAllCoroutines ends any drop animation or countdown still running, so
                    // only one countdown ticks and animationDone is not set by an older animation.
                    StopAllCoroutines();
                    StartCoroutine(showPauseScreen());
                    // The countdown loops only while timeScale is 0, so it ends by itself once
                    // dropPauseScreen sets timeScale back to 1.
                    StartCoroutine(continueCountdown());
                    if (!tutorialLevel)
                    {
                        FacebookNativeAd.showPause = true;
                        // Skipped in tutorial levels because the ad holder lives under the Canvas,
                        // which tutorial scenes lack.
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAd();
                    }
                }
                else
                {
                    // Time stays frozen until the drop animation finishes; dropPauseScreen then
                    // sets timeScale back to 1.
                    StartCoroutine(dropPauseScreen());
                    if (!tutorialLevel)
                    {
                        FacebookNativeAd.showPause = false;
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
                    }
                    
                }
            }
            else
            {
                // With pause disabled the back key only closes the rate popup when it is showing,
                // reporting to the Android activity whether Yes had been pressed first.
                if(rateHolder.gameObject.activeSelf)
                {
                    StartCoroutine(makniRate());
                    if(kliknuoYes == 0)
                    {
					// Each using block frees the JNI references to the Unity player class and its
					// current activity once the Java method has been called.
					using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							activity.Call("RejtovanaAplikacija", "Kliknuto odmah na NO");
						}
					}
                    }
                    else
                    {
					using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							activity.Call("RejtovanaAplikacija", "Kliknuto prvo na YES, pa na NO");
						}
					}
                    }
                    // Reset so a later showing of the popup starts at the first Yes step.
                    kliknuoYes = 0;
                }
               
            }
        }

        if(Input.GetMouseButtonDown(0))
        {
            // The pressed name is kept until release; clicks that hit no collider store
            // string.Empty.
            clickedItem = RaycastFunction(Input.mousePosition);
            // These six popup buttons shrink to 80% while held.
            if (clickedItem == "RateButtonNO" || clickedItem == "RateButtonYES" || clickedItem == "WatchButtonNO" || clickedItem == "WatchButtonYES" || clickedItem == "LikeBananaIsland_button" || clickedItem == "LikeZenvirix_button")
            {
                GameObject whatWeClicked = GameObject.Find(clickedItem);
                originalScale = whatWeClicked.transform.localScale;
                // Popup buttons shrink to 80% while held. The release handler restores
                // originalScale on pressedItem, so only one pressed item is tracked at a time.
                whatWeClicked.transform.localScale = originalScale * 0.8f;
                pressedItem = whatWeClicked;
            }
            else
            {
                // Any other named hit is recorded without shrinking, so the release sets it back
                // to the same scale; "Buy Button" is left alone entirely.
                if (clickedItem != string.Empty && clickedItem != "Buy Button")
                {
                    GameObject whatWeClicked = GameObject.Find(clickedItem);
                    originalScale = whatWeClicked.transform.localScale;
                    pressedItem = whatWeClicked;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            releasedItem = RaycastFunction(Input.mousePosition);
            // The scale of pressedItem is restored only when this press hit something other than
            // "Buy Button", so a press on empty space leaves any earlier pressed object as it is.
            if (clickedItem != string.Empty && clickedItem != "Buy Button")
            {
                if (pressedItem != null)
                {
                    pressedItem.transform.localScale = originalScale;
                }
            }
            // Handlers run only when press and release hit colliders with the same name, so
            // sliding off a button cancels it; two empty strings also match, but no branch handles
            // string.Empty.
            if (clickedItem == releasedItem)
            {
                // Tapping the GO screen unpauses time, detaches and hides both GO screens, starts
                // the run and reports the level number.
                if (releasedItem == "GO screen")
                {
                    Time.timeScale = 1f;
                    goScreen.transform.parent = transform;
                    goScreen2.transform.parent = transform;
                    goScreen.SetActive(false);
                    goScreen2.SetActive(false);
                    playerController.runAnimationSpeed = 1.25f;
                    playerController.state = MonkeyController2D.State.running;

					GameObject.Find ("PrinceGorilla").GetComponent<Animator> ().SetBool ("Run", true);
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Run();
                    }

					// Levels are numbered ten per set: set 2, stage 4 gives 2 * 10 + 4 + 1 = 25.
					int level = StagesParser.currSetIndex * 10 + StagesParser.currStageIndex + 1;

                    pauseEnabled = true;
                    // On build index 5, until the "OdgledaoTutorial" key exists, the player starts
                    // with DupliSkok turned off.
                    if (Application.loadedLevel == 5)
                    {
                        if (!PlayerPrefs.HasKey("OdgledaoTutorial"))
                        {
                            playerController.DupliSkok = false;
                        }
                    }

					using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
						{ 
							// The level number is passed as a string, built by concatenating with
							// an empty string.
							activity.Call ("PokrenutNivo", "" + level);
						}
					}
                }
                else if (releasedItem == "Pause" && pauseEnabled)
                {
                    // Same pause toggle as the back key, reached by tapping the collider named
                    // "Pause" while pauseEnabled is true.
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_Pause();
                    }
                    pauseScreenHolder.transform.position = new Vector3(Camera.main.transform.position.x,
                        Camera.main.transform.position.y,
                        pauseScreenHolder.transform.position.z);
                    pauseScreenHolder.SetActive(true);
                    PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
                    PlayerPrefs.Save();

                    if (Time.timeScale == 1f)
                    {
                        Time.timeScale = 0f;
                        StopAllCoroutines();
                        StartCoroutine(showPauseScreen());
                        StartCoroutine(continueCountdown());
                        if (!tutorialLevel)
                        {
                            FacebookNativeAd.showPause = true;
                            GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAd();
                        }
                    }
                    else
                    {
                        StartCoroutine(dropPauseScreen());
                        if (!tutorialLevel)
                        {
                            FacebookNativeAd.showPause = false;
                            GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
                            GameObject.Find("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
                        }
                        
                    }
                }

                else if (releasedItem == "HoleButtonsMenu_Pause")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_GoBack();
                    }
                    // Leaving from the pause menu costs one life, then backToMenu waits for the
                    // animations and loads build index 4.
                    GameObject.Find("LifeManager").SendMessage("ReduceLife");
                    StartCoroutine(backToMenu());
                    // The stage index is lowered right after backToMenu starts; the coroutine only
                    // waits on animations, so the change is in place before the menu scene loads.
                    StagesParser.currStageIndex--;
                }

                else if (releasedItem == "HoleButtonsPlay_Pause")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_Pause();
                    }
                    StartCoroutine(unPause());
                    if (!tutorialLevel)
                    {
                        FacebookNativeAd.showPause = false;
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
                    }
                    
                }

                else if (releasedItem == "HoleButtonsRestart_Pause")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_RestartLevel();
                    }
                    // A restart from pause costs a life. With lifeLeft above 1 the level restarts;
                    // with 1 or fewer the life is still taken but the NoMoreLives popup opens
                    // instead and the level does not reload, e.g. lifeLeft 1 is spent and the
                    // player stays on the pause panel.
                    if (LifeManager_new.lifeLeft > 1)
                    {
                        GameObject.Find("LifeManager").SendMessage("ReduceLife");
                        StartCoroutine(restartLevel());
                    }

                    else
                    {
                        GameObject.Find("LifeManager").SendMessage("ReduceLife");
                        GameObject.Find("LifeManager").SendMessage("NoMoreLives", false);
                        ShopManager.RescaleShop();
                        
                        // ************************************************** Native Ad **************************************************
                        FacebookNativeAd.showPause = false;
                        // The pause ad is dismissed so it does not cover the no-lives popup.
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
                        // ***************************************************************************************************************
                    }
                    
                }

                else if (releasedItem == "HoleButtonsMenu_Failed")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_GoBack();
                    }


                    // The failed screen's Menu button plays its click, stops gameplay music, sets
                    // nemojDaAnimirasZvezdice, queues build index 4 after the click animation and
                    // asks for an interstitial 0.25 seconds later.
                    GameObject button = GameObject.Find("Menu_Failed");
                    button.GetComponent<Animation>().Play("ClickMenu");

                    if (PlaySounds.BackgroundMusic_Gameplay.isPlaying)
                    {
                        PlaySounds.Stop_BackgroundMusic_Gameplay();
                    }

                    GameObject.Find("LifeManager").transform.parent = null;
                    StagesParser.nemojDaAnimirasZvezdice = true;

                    
                        // Only stored here; DoAfterAnimation runs it once "ClickMenu" stops
                        // playing on the button.
                        command = () => Application.LoadLevel(4);
                        StartCoroutine(DoAfterAnimation(button, "ClickMenu"));
                        // Invoke is a delayed call on scaled time, so it fires 0.25 scaled seconds
                        // after this frame.
                        Invoke("ShowFailedInterstitial", 0.25f);
                        
                }

                else if (releasedItem == "HoleButtonsRestart_Failed")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_RestartLevel();
                    }
                    // showFailedScreen already sent ReduceLife, so this restart takes no further
                    // life: any remaining life (above 0) reloads through LoadingScene.
                    if (LifeManager_new.lifeLeft > 0)
                    {
                        GameObject button = GameObject.Find("Restart_Failed");
                        button.GetComponent<Animation>().Play("ClickRestart");
                        GameObject.Find("LifeManager").transform.parent = null;

                        
                        command = () => Application.LoadLevel("LoadingScene");
                        StartCoroutine(DoAfterAnimation(button, "ClickRestart"));
                        Invoke("ShowFailedInterstitial", 0.25f);
                        
                        
                    }

                    else
                    {
                        // With no lives left, the failed restart opens the NoMoreLives popup and
                        // dismisses the failed-screen ad instead of loading a scene.
                        GameObject.Find("LifeManager").SendMessage("NoMoreLives", false);
                        ShopManager.RescaleShop();
                        // ************************************************** Native Ad **************************************************
                        FacebookNativeAd.showFailed = false;
                        GameObject.Find("Canvas/LevelFailed/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
                        GameObject.Find("Canvas/LevelFailed/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
                        // ***************************************************************************************************************
                    }
                }

                else if (releasedItem == "HoleButtonsMenu_Win")
                {
                    // The win screen's Menu button loads build index 3 when a world was just
                    // opened and build index 4 otherwise.
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_GoBack();
                    }
                    GameObject button = GameObject.Find("Menu_Win");
                    button.GetComponent<Animation>().Play("ClickMenu");
                    
                    if (StagesParser.isJustOpened)
                    {
                        // The flag is consumed here so the next win goes to build index 4; a
                        // just-opened world finished at stage index 9 also restarts at stage 0.
                        StagesParser.isJustOpened = false;
                        if (StagesParser.currStageIndex == 9)
                        {
                            StagesParser.currStageIndex = 0;
                            StagesParser.nemojDaAnimirasZvezdice = true;
                        }
                        StagesParser.currSetIndex = StagesParser.lastUnlockedWorldIndex;
                        
							GameObject.Find("LifeManager").transform.parent = null;
							command = () => Application.LoadLevel(3);
							StartCoroutine(DoAfterAnimation(button, "ClickMenu"));
                        
                    }
                    
                    else
                    {
						GameObject.Find("LifeManager").transform.parent = null;
						command = () => Application.LoadLevel(4);
						StartCoroutine(DoAfterAnimation(button, "ClickMenu"));
                    }
                        
                }

                else if (releasedItem == "HoleButtonsNext_Win")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_NextLevel();
                    }
                    GameObject button = GameObject.Find("Next_Win");
                    button.GetComponent<Animation>().Play("ClickNext");
                    // The Next collider is turned off at once, so a second tap during the click
                    // animation cannot queue a second load.
                    GameObject.Find(releasedItem).GetComponent<Collider>().enabled = false;

                    // Stage index 9 is the tenth and last stage of a set. On set index 4 it goes
                    // to "LastScene"; on other sets it returns to build index 3, moving to the
                    // last unlocked world unless NemaRequiredStars_VratiULevele keeps the current
                    // set.
                    if (StagesParser.currStageIndex == 9)
                    {
                        if (StagesParser.currSetIndex == 4)
                        {
                            GameObject.Find("LifeManager").transform.parent = null;
                            command = () => Application.LoadLevel("LastScene");
                        }
                        else
                        {
                            if (StagesParser.isJustOpened)
                            {
                                StagesParser.nemojDaAnimirasZvezdice = true;
                                StagesParser.isJustOpened = false;
                                StagesParser.currStageIndex = 0;
                                StagesParser.currSetIndex = StagesParser.lastUnlockedWorldIndex;
                                
									GameObject.Find("LifeManager").transform.parent = null;
									command = () => Application.LoadLevel(3);
                            }
                            else if (StagesParser.NemaRequiredStars_VratiULevele)
                            {
                                GameObject.Find("LifeManager").transform.parent = null;
                                command = () => Application.LoadLevel(3);
                            }
                            else
                            {
                                StagesParser.currSetIndex = StagesParser.lastUnlockedWorldIndex;
                                
									GameObject.Find("LifeManager").transform.parent = null;
									command = () => Application.LoadLevel(3);
                            }
                            
                        }

                        // Shared by all three branches above; whichever command was assigned runs
                        // after "ClickNext" stops.
                        StartCoroutine(DoAfterAnimation(button, "ClickNext"));
                        Invoke("ShowNextInterstitial", 0.25f);
                    }
                    else if (StagesParser.currStageIndex == 3)
                    {
                        // Stage index 3 advances and loads LoadingScene exactly like the final
                        // else branch.
                        StagesParser.currStageIndex++;
                        GameObject.Find("LifeManager").transform.parent = null;
                        command = () => Application.LoadLevel("LoadingScene");
                        StartCoroutine(DoAfterAnimation(button, "ClickNext"));
                        Invoke("ShowNextInterstitial", 0.25f);
   
                    }
                    else
                    {
                        // Any stage before the last moves on by one and reloads through
                        // LoadingScene, which is then expected to build the new stage from
                        // StagesParser.
                        StagesParser.currStageIndex++;
                        GameObject.Find("LifeManager").transform.parent = null;
                        command = () => Application.LoadLevel("LoadingScene");
                        StartCoroutine(DoAfterAnimation(button, "ClickNext"));
                        Invoke("ShowNextInterstitial", 0.25f);
                    }
                    
                }

                else if (releasedItem == "HoleButtonsRestart_Win")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_RestartLevel();
                    }
                    GameObject button = GameObject.Find("Restart_Win");
                    button.GetComponent<Animation>().Play("ClickRestart");
                    GameObject.Find("LifeManager").transform.parent = null;
                    // Restart from the win screen reloads the current build index directly and
                    // takes no life.
                    command = () => Application.LoadLevel(Application.loadedLevel);
                    StartCoroutine(DoAfterAnimation(button, "ClickRestart"));

                }
				else if (releasedItem == "RateButtonYES") 
				{
                    // Rate Yes is a two-step flow. The first press reports to the activity,
                    // relabels the buttons "Cancel" and "Rate" and swaps RateText1 for RateText2;
                    // each later press runs openingPage. kliknuoYes counts every press.
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    if(kliknuoYes > 0)
                    {
                    StartCoroutine(openingPage("https://play.google.com/store/apps/details?id=com.bananaisland"));
                    }
                    else
                    {
                        using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                activity.Call("RejtovanaAplikacija", "Kliknuto prvi put na YES");
                            }
                        }
                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonNO/RateNOText").GetComponent<TextMesh>().text = "Cancel";
                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonNO/RateNOText/senka").GetComponent<TextMesh>().text = "Cancel";

                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText").GetComponent<TextMesh>().text = "Rate";
                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText/senka").GetComponent<TextMesh>().text = "Rate";

                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText1").gameObject.SetActive(false);
                        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText2").gameObject.SetActive(true);
                    }
                    kliknuoYes++;
				}
				else if (releasedItem == "RateButtonNO") 
				{
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    // The activity is told whether No came straight away or after a first Yes; the
                    // popup then closes and the counter resets.
                    if (kliknuoYes == 0)
                    {
					using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							activity.Call("RejtovanaAplikacija", "Kliknuto odmah na NO");
						}
					}
                    }
                    else
                    {
					using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							activity.Call("RejtovanaAplikacija", "Kliknuto prvo na YES, pa na NO");
						}
					}
                    }
                    StartCoroutine(makniRate());
                    kliknuoYes = 0;
                }
				else if (releasedItem == "WatchButtonYES") 
				{
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    // Until skloniRate has run, nemaReklame is false and the watch Yes button only
                    // plays its sound.
                    if (nemaReklame == true)
                    {
                        StartCoroutine(makniRate());
                    }
				}
				else if (releasedItem == "WatchButtonNO") 
				{
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    StartCoroutine(makniRate());
				}
				else if (releasedItem == "LikeBananaIsland_button") 
				{
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    // Sets the LifeManager_new static fields, records which button was used in
                    // liked and turns its collider off before asking the LifeManager to open the
                    // page.
                    LifeManager_new.stranica = "BananaIsland";
                    LifeManager_new.lokacijaProvere = "Level";
                    liked = 1;
					GameObject.Find(releasedItem).GetComponent<Collider>().enabled = false;
					GameObject.Find("LifeManager").SendMessage("OpenPage");
				}
				else if (releasedItem == "LikeZenvirix_button") 
				{
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    LifeManager_new.stranica = "Zenvirix";
                    LifeManager_new.lokacijaProvere = "Level";
                    liked = 2;
					GameObject.Find(releasedItem).GetComponent<Collider>().enabled = false;
					GameObject.Find("LifeManager").SendMessage("OpenPage");
				}
                else if(releasedItem == "FacebookLikeExit")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    StartCoroutine(makniRate());
                }

                else if (releasedItem == "Tutorial1_Screen")
                {
                    // Each tutorial screen closes only after TutorialEvents.postavljenCollider is
                    // true; closing it unfreezes time and allows pausing again.
                    if (TutorialEvents.postavljenCollider == true)
                    {
                        if (PlaySounds.soundOn)
                        {
                            PlaySounds.Play_Button_OpenLevel();
                        }
                        GameObject.Find(releasedItem).SetActive(false);
                        Time.timeScale = 1f;

                        pauseEnabled = true;
                    }
                }

                else if (releasedItem == "Tutorial2_Screen")
                {
                    if (TutorialEvents.postavljenCollider == true)
                    {
                        if (PlaySounds.soundOn)
                        {
                            PlaySounds.Play_Button_OpenLevel();
                        }
                        GameObject.Find(releasedItem).SetActive(false);
                        Time.timeScale = 1f;

                        pauseEnabled = true;
                    }
                }
            }
        }
	}
	/// <summary>
	/// Sets nemaReklame so the watch Yes button closes the popup, gives the not-available text and
	/// its shadow the shared sorting layer, and shows it in place of the video offer text.
	/// </summary>
	void skloniRate(){
		nemaReklame = true;

        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text_NotAvailable").GetComponent<Renderer>().sortingLayerID = 1;
		rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text_NotAvailable/Senka").GetComponent<Renderer>().sortingLayerID = 1;

        rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text1").gameObject.SetActive(false);
		rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text_NotAvailable").gameObject.SetActive(true);

	}
    /// <summary>
    /// Fetches a fixed web page as a connectivity check; yielding the WWW object waits until the
    /// request ends. On error the Yes button becomes "Retry" and the popup stays open with
    /// kliknuoYes still above 0, so the next Yes tries again.
    /// </summary>
    IEnumerator openingPage(string url)
    {
        WWW www;
        www = new WWW("http://www.google.com");
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText").GetComponent<TextMesh>().text = "Retry";
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateButtonYES/RateYESText/senka").GetComponent<TextMesh>().text = "Retry";

            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText2").GetComponent<TextMesh>().text = "No Internet\nConnection!";
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/RateText2/Senka").GetComponent<TextMesh>().text = "No Internet\nConnection!";
        }
        else
        {
            // On success the popup closes, "AlreadyRated" is saved as 1, the store page passed in
            // url opens and the activity is told both Yes presses happened.
            StartCoroutine(makniRate());
            PlayerPrefs.SetInt("AlreadyRated", 1);
            PlayerPrefs.Save();
            Application.OpenURL(url);
		using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
            using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("RejtovanaAplikacija", "Kliknuto oba puta na YES");
			}
		}
        }
    }

	/// <summary>
	/// Plays the popup's exit animation, waits 0.5 scaled seconds, then hides the rate and video
	/// sections and finally the whole holder. The like section is not switched off here;
	/// WaitForSave turns it on when needed.
	/// </summary>
	IEnumerator makniRate()
	{
		rateHolder.GetChild(0).GetComponent<Animator> ().Play ("NoMoreLives_PopupIzlaz");
		yield return new WaitForSeconds(0.5f);
		rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp").gameObject.SetActive(false);
		rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip").gameObject.SetActive(false);
		rateHolder.gameObject.SetActive(false);
	}

    /// <summary>
    /// Polls once per frame until the named clip stops; if it is already stopped at the first
    /// check, command runs in the same frame StartCoroutine is called. command must be assigned
    /// before this starts or the call throws.
    /// </summary>
    IEnumerator DoAfterAnimation(GameObject obj, string animationName)
    {
        while (obj.GetComponent<Animation>().IsPlaying(animationName))
        {
            yield return null;
        }
        command();
    }

    /// <summary>
    /// Both animations share animationDone. The wait ends when the first callback fires, and the
    /// flag is reset for the next caller.
    /// </summary>
    IEnumerator showPauseScreen()
    {
        // Each Play call returns a coroutine whose callback sets animationDone, so the button
        // click and the panel animation both end the wait below.
        StartCoroutine(pauseButton.transform.GetChild(0).GetComponent<Animation>().Play("ClickBack", false, what => animationDone = true));
        StartCoroutine(pauseScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play(showPauseAnimation.name, false, what => animationDone = true));

        while (!animationDone)
        {
            yield return null;
        }
        animationDone = false;
    }

    /// <summary>
    /// Ticks the life regeneration timer once per wall-clock second while the game is paused. It
    /// uses DateTime because time scale is 0 here, so WaitForSeconds would never finish.
    /// </summary>
    IEnumerator continueCountdown()
    {
        // Skips one frame before the first tick.
        yield return null;
        StringBuilder sb = new StringBuilder("");
        int minutes = (int)LifeManager_new.startCount / 60;
        int seconds = (int)LifeManager_new.startCount % 60;

        while (Time.timeScale == 0f)
        {
            // The life timer only counts while fewer than startLives lives are held. At startLives
            // the clock text is left as it was.
            if (LifeManager_new.lifeLeft < LifeManager_new.startLives)
            {
                // Decrement, then format: startCount 61 becomes 60 and shows "01:00"; 605 becomes
                // 604 and shows "10:04"; 0 becomes -1, which adds a life and restarts the count
                // from trajanjeZivota without updating the text that tick.
                LifeManager_new.startCount--;

                if (LifeManager_new.startCount >= 0)
                {
                    minutes = (int)LifeManager_new.startCount / 60;
                    seconds = (int)LifeManager_new.startCount % 60;

                    sb = new StringBuilder("");

                    // Minutes and seconds below 10 get a leading zero; minutes of 10 or more are
                    // written as they are, so 6000 seconds shows "100:00".
                    if (minutes < 10)
                    {
                        sb.Append("0").Append(minutes);
                    }
                    else
                    {
                        sb.Append(minutes);
                    }

                    if (seconds < 10)
                    {
                        sb.Append(":").Append("0").Append(seconds);
                    }
                    else
                    {
                        sb.Append(":").Append(seconds);
                    }

                    vremeText.text = sb.ToString();
                }
                else
                {
                    GameObject.Find("LifeManager").SendMessage("AddLife");
                    LifeManager_new.startCount = LifeManager_new.trajanjeZivota;
                }
            }
            // Yields frame by frame until a full second has passed. The timeScale condition is
            // only checked after that wait, so the countdown can run for up to one more second
            // after unpausing.
            timeToShowNextElement = DateTime.Now.AddSeconds(1);

            while (DateTime.Now < timeToShowNextElement)
            {
                yield return null;
            }
            timeToShowNextElement = DateTime.Now.AddSeconds(1);

            yield return null;
        }

        
    }

    /// <summary>
    /// Plays the pause button click and the panel drop together, continues on whichever finishes
    /// first, restores timeScale to 1 and hides the panel 0.75 seconds later.
    /// </summary>
    IEnumerator dropPauseScreen()
    {
        StartCoroutine(pauseButton.transform.GetChild(0).GetComponent<Animation>().Play("ClickBack", false, what => animationDone = true));
        StartCoroutine(pauseScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play(dropPauseAnimation.name, false, what => animationDone = true));

        while (!animationDone)
        {
            yield return null;
        }
        animationDone = false;
        Time.timeScale = 1f;

        // Invoke runs on scaled time, so the 0.75 second hide only counts now that timeScale is 1
        // again.
        Invoke("HidePauseScreen", 0.75f);
    }

    /// <summary>
    /// Called by name through Invoke from dropPauseScreen.
    /// </summary>
    void HidePauseScreen()
    {
        pauseScreenHolder.SetActive(false);
    }

    /// <summary>
    /// Waits for the Menu_Pause click or the panel drop, detaches the LifeManager from the HUD and
    /// loads build index 4. timeScale is set back to 1 because it is global and would otherwise
    /// still be 0 in the next scene.
    /// </summary>
    IEnumerator backToMenu()
    {
        StartCoroutine(GameObject.Find("Menu_Pause").GetComponent<Animation>().
            Play("ClickMenu", false, what => animationDone = true));
        StartCoroutine(pauseScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play(dropPauseAnimation.name, false, what => animationDone = true));

        while (!animationDone)
        {
            yield return null;
        }
        animationDone = false;
        GameObject.Find("LifeManager").transform.parent = null;
        Application.LoadLevel(4);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Same pattern as backToMenu, but reloads through LoadingScene after the Restart_Pause click;
    /// the life was already taken in Update.
    /// </summary>
    IEnumerator restartLevel()
    {
        StartCoroutine(GameObject.Find("Restart_Pause").GetComponent<Animation>().
            Play("ClickRestart", false, what => animationDone = true));
        StartCoroutine(pauseScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play(dropPauseAnimation.name, false, what => animationDone = true));

        while (!animationDone)
        {
            yield return null;
        }
        animationDone = false;
        GameObject.Find("LifeManager").transform.parent = null;
        Application.LoadLevel("LoadingScene");
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Plays the Play_Pause click and starts dropPauseScreen, which is what sets timeScale back to
    /// 1 and hides the panel.
    /// </summary>
    IEnumerator unPause()
    {
        StartCoroutine(GameObject.Find("Play_Pause").GetComponent<Animation>().
            Play("ClickMenu", false, what => animationDone = true));

        // dropPauseScreen also sets animationDone, so this wait can end on whichever animation
        // finishes first.
        StartCoroutine(dropPauseScreen());

        while (!animationDone)
        {
            yield return null;
        }
        // Reset so the next animation wait starts from false.
        animationDone = false;
    }

    /// <summary>
    /// Turns pausing off, centres the failed screen on the camera, plays its intro, loads the
    /// failed-screen ad, saves money and takes one life; the failed Restart button relies on that
    /// life already being gone.
    /// </summary>
    void showFailedScreen()
    {
        pauseEnabled = false;
        StagesParser.numberGotKilled += 1;
        StagesParser.numberGotKilled = 0;

        FailedScreenHolder.transform.position = new Vector3(Camera.main.transform.position.x,
            Camera.main.transform.position.y,
            FailedScreenHolder.transform.position.z);

        FailedScreenHolder.SetActive(true);
        FailedScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play("ShowFailed");
        
        // ************************************************** Native Ad **************************************************
        FacebookNativeAd.showFailed = true;
        GameObject.Find("Canvas/LevelFailed/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAd();
        // ***************************************************************************************************************

        PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
        PlayerPrefs.Save();


        GameObject.Find("LifeManager").SendMessage("ReduceLife");
    }

	/// <summary>
	/// Waits the given number of scaled seconds and does nothing else.
	/// </summary>
	IEnumerator delayCMScall(float time)
	{
		yield return new WaitForSeconds (time);
	}

    /// <summary>
    /// Turns pausing off, shows the level number (stage index 4 shows "5"), swaps gameplay music
    /// for the completed sound, places the board 2 units below the camera centre, shows the coin
    /// total and starts the star reveal.
    /// </summary>
    void ShowWinScreen()
    {
        pauseEnabled = false;

        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/NumberText").GetComponent<TextMesh>().text = (StagesParser.currStageIndex + 1).ToString();
        transform.Find("_GUI/HolderCompleted_Win/BoardCompleted/Level Completed Text/NumberText/NumberShadow").GetComponent<TextMesh>().text = (StagesParser.currStageIndex + 1).ToString();

        if(PlaySounds.BackgroundMusic_Gameplay.isPlaying)
        {
            PlaySounds.Stop_BackgroundMusic_Gameplay();
        }

        if(PlaySounds.soundOn)
        {
            PlaySounds.Play_Level_Completed_Popup();
        }
        Win_CompletedScreenHolder.transform.position = new Vector3(Camera.main.transform.position.x,
            Camera.main.transform.position.y - 2f,
            Win_CompletedScreenHolder.transform.position.z);
        Win_CompletedScreenHolder.SetActive(true);
        
        Win_ShineHolder.transform.position = new Vector3(Camera.main.transform.position.x,
                    Camera.main.transform.position.y,
                    Win_ShineHolder.transform.position.z);
        GameObject.Find("CompletedCoinsTextUp").GetComponent<TextMesh>().text = coinsCollected.ToString();
        GameObject.Find("CompletedCoinsTextUp2").GetComponent<TextMesh>().text = coinsCollected.ToString();
        Win_CompletedScreenHolder.transform.GetChild(0).GetComponent<Animation>().Play("ShowCompleted");
        StartCoroutine(waitForStars());

        // ************************************************** Native Ad **************************************************
        if(!tutorialLevel)
        {
            FacebookNativeAd.showCompleted = true;
            // Screens narrower than 1.5 use the LevelCompleted ad holder, others the
            // LevelCompleted169 holder; both load with a one second delay.
            if (Camera.main.aspect < 1.5f)
            {
                GameObject.Find("Canvas/LevelCompleted/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAdWithDelay(1f);
            }
            else
            {
                GameObject.Find("Canvas/LevelCompleted169/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAdWithDelay(1f);
            }
        }

        // ***************************************************************************************************************



        PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clears StagesParser.saving first, so WaitForSave waits for a fresh true rather than one left
    /// over from earlier.
    /// </summary>
    IEnumerator waitForStars()
    {
        StagesParser.saving = false;
        yield return new WaitForSeconds(1f);
        Win_ShineHolder.SetActive(true);
        star1.SetActive(true);
        star1.GetComponent<Animation>().Play("StarOpen1");
        starsGained = 1;
        if (PlaySounds.soundOn)
        {
            PlaySounds.Play_GetStar();
        }
        yield return new WaitForSeconds(0.25f);
        // Stars follow the coin count: every win gives one, 65 or more gives two, 85 or more gives
        // three. For example 70 coins gives starsGained 2 and 90 gives 3; the third check runs
        // even when the second did not.
        if (coinsCollected >= 65)
        {
            starsGained = 2;
            if (PlaySounds.soundOn)
            {
                PlaySounds.Play_GetStar2();
            }
            star2.SetActive(true);
            star2.GetComponent<Animation>().Play("StarOpen1");
            yield return new WaitForSeconds(0.25f);
        }
        if (coinsCollected >= 85)
        {
            starsGained = 3;
            if (PlaySounds.soundOn)
            {
                PlaySounds.Play_GetStar3();
            }
            star3.SetActive(true);
            star3.GetComponent<Animation>().Play("StarOpen1");
        }
        
        // GoBack runs only after the last star step, so starsGained is final when it is called.
        starManager.GoBack();
        StartCoroutine(WaitForSave());

    }

    /// <summary>
    /// Polls each frame until StagesParser.saving turns true, then whitens and enables the three
    /// win buttons and clears the flag again for the next level.
    /// </summary>
    IEnumerator WaitForSave()
    {
        while (!StagesParser.saving)
        {
            yield return null;
        }

        GameObject menuButton = GameObject.Find("HoleButtonsMenu_Win");
        GameObject nextButton = GameObject.Find("HoleButtonsNext_Win");
        GameObject restartButton = GameObject.Find("HoleButtonsRestart_Win");

        menuButton.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        nextButton.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        restartButton.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        menuButton.GetComponent<Collider>().enabled = true;
        nextButton.GetComponent<Collider>().enabled = true;
        restartButton.GetComponent<Collider>().enabled = true;

        StagesParser.saving = false;
        // After stage index 7, the like section of the popup opens if either like key is still
        // missing, showing the saved total money.
        if (StagesParser.currStageIndex == 7)
        {

            if (PlayerPrefs.HasKey("LikeBananaIsland") == false || PlayerPrefs.HasKey("LikeZenvirix") == false)

            {
                rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/TotalCoinsBar/TotalCoinsText").GetComponent<TextMesh>().text = "" + PlayerPrefs.GetInt("TotalMoney");
                rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/TotalCoinsBar/TotalCoinsText/TotalCoinsTextsenka").GetComponent<TextMesh>().text = "" + PlayerPrefs.GetInt("TotalMoney");
                
                rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp").gameObject.SetActive(false);
                rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip").gameObject.SetActive(false);
                rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike").gameObject.SetActive(true);
                
                // The popup is placed 7 units in front of the camera, and its localPosition is
                // then overwritten with fixed values for narrow and wide screens.
                rateHolder.position = Camera.main.transform.position + (Vector3.forward * 7f);

                if (Camera.main.aspect < 1.5f)
                {
                    rateHolder.localPosition = new Vector3(378.7f, -19.75f, -19.48f);
                }
                else
                {
                    rateHolder.localPosition = new Vector3(379f, -18.5f, -19.48f);
                }

                rateHolder.gameObject.SetActive(true);
                rateHolder.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupUlaz");
            }

        }

        
        // Level number uses the same ten-per-set formula as the GO screen: set 1, stage 2 gives
        // 13. It is reported to the activity with the coins collected.
        int ukupanNivo = (StagesParser.currSetIndex * 10) + (StagesParser.currStageIndex + 1);
        string poslednjiOdigranNivo = ukupanNivo.ToString();
        using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("PredjenNivoINovcici", "" + ukupanNivo, "" + coinsCollected);
            }
        }

        // "PoslednjiOdigranNivo" keeps the highest level finished: with 12 stored, finishing 8
        // changes nothing, while finishing 15 stores 15 and reports it.
        if(PlayerPrefs.HasKey("PoslednjiOdigranNivo"))
        {
            if (PlayerPrefs.GetInt("PoslednjiOdigranNivo") >= ukupanNivo)
            {
                ukupanNivo = PlayerPrefs.GetInt("PoslednjiOdigranNivo");
            }
            else
            {
                PlayerPrefs.SetInt("PoslednjiOdigranNivo", ukupanNivo);
                PlayerPrefs.Save();
                using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        activity.Call("PoslednjiOdigranNivo", "" + poslednjiOdigranNivo);
                    }
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt("PoslednjiOdigranNivo", ukupanNivo);
            PlayerPrefs.Save();

            using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("PoslednjiOdigranNivo", "" + poslednjiOdigranNivo);
                }
            }
        }
        StartCoroutine(delayCMScall(0.01f));
    }

    /// <summary>
    /// Shows the background and number for the given world, e.g. world 3 enables "WorldBg3" and
    /// "WorldNumber3", then puts the holder 2 units in front of the camera. Its scale grows by
    /// orthographicSize / 7.5 (15 gives 2x, 18 gives 2.4x); the factor multiplies the current
    /// scale, so a second call would scale it again.
    /// </summary>
    public void UnlockWorld(int world)
    {
       
        Transform holder = transform.Find("WORLD UNLOCKED TURBO HOLDER");
        holder.Find("WORLD UNLOCKED HOLDER/AllWorldPicturesHolder/WorldBg" + world).gameObject.SetActive(true);
        holder.Find("WORLD UNLOCKED HOLDER/Number Holder/WorldNumber" + world).gameObject.SetActive(true);

        holder.position = Camera.main.transform.position + (Vector3.forward * 2f);
        holder.localScale *= (Camera.main.orthographicSize / 7.5f);

        holder.gameObject.SetActive(true);

    }

    /// <summary>
    /// Adds 2 coins while double coins is active and 1 otherwise, then shows the new total on the
    /// HUD.
    /// </summary>
    void CoinAdded()
    {
        if(PowerUp_doubleCoins)
        {
            coinsCollected += 2;
        }
        else
        {
            coinsCollected++;
        }
        

        coinsCollectedText.text = coinsCollected.ToString();
    }

    /// <summary>
    /// Casts a 3D physics ray from the main camera through a screen point and returns the name of
    /// the first collider hit, or string.Empty. Only objects with 3D colliders can be clicked, and
    /// since handlers look objects up again by name, clickable names must be unique among active
    /// objects.
    /// </summary>
    public static string RaycastFunction(Vector3 vector)
    {
        Ray ray = Camera.main.ScreenPointToRay(vector);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            return hit.collider.name;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Power-up codes: 1 shows the coin magnet, 2 turns on double coins, 3 turns on the shield and
    /// shows it, -3 removes the shield. Any other value does nothing.
    /// </summary>
    void ApplyPowerUp(int powerUp)
    {
        if(powerUp == 1)
        {
            // COIN MANGET
            coinMagnet.SetActive(true);
        }
        else if(powerUp == 2)
        {
            // DOUBLE COINS
            PowerUp_doubleCoins = true;
        }
        else if(powerUp == 3)
        {
            // SHIELD
            PowerUp_shield = true;
            shield.SetActive(true);
        }
        else if(powerUp == -3)
        {
            PowerUp_shield = false;
            shield.SetActive(false);
        }
    }

    /// <summary>
    /// Public entry that starts the popup close coroutine.
    /// </summary>
    public void makniPopupRate()
    {
        StartCoroutine(makniRate());
    }

	/// <summary>
	/// Turns off the collider of the like button recorded in liked and shows its Disabled overlay;
	/// with liked at 0 it does nothing.
	/// </summary>
	void iskljuciLajkovanuStranicu()
	{
		if (liked == 1)
		{
			rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeBananaIsland_button").GetComponent<Collider>().enabled = false;
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeBananaIsland_button/Disabled").GetComponent<Renderer>().enabled = true;
		}
		else if (liked == 2)
		{
			rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeZenvirix_button").GetComponent<Collider>().enabled = false;
            rateHolder.Find("RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeZenvirix_button/Disabled").GetComponent<Renderer>().enabled = true;
		}
	}

    /// <summary>
    /// When the app is sent to the background during a run, the pause panel opens as if the pause
    /// button were tapped, without the sound or the money save. A pause that is already open stays
    /// as it is, and nothing happens on resume, so the player unpauses by hand.
    /// </summary>
    void OnApplicationPause(bool status)
    {
        if(status)
        {
            if(pauseEnabled)
            {
                if(Time.timeScale == 1f)
                {
                    pauseScreenHolder.transform.position = new Vector3(Camera.main.transform.position.x,
                    Camera.main.transform.position.y,
                    pauseScreenHolder.transform.position.z);
                    pauseScreenHolder.SetActive(true);

                    Time.timeScale = 0f;
                    StopAllCoroutines();
                    StartCoroutine(showPauseScreen());
                    StartCoroutine(continueCountdown());
                    if (!tutorialLevel)
                    {
                        FacebookNativeAd.showPause = true;
                        GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAd();
                    }
                }
            }
        }
    }

    #region FAILED INTERSTITIAL
    /// <summary>
    /// Runs through Invoke 0.25 seconds after a failed-screen Menu or Restart tap and asks the CMS
    /// singleton for interstitial 4.
    /// </summary>
    void ShowFailedInterstitial()
    {
        ZenvirixCMS.Instance.ShowInterstitial(4);
    }
    #endregion

    #region NEXT INTERSTITIAL
    /// <summary>
    /// Runs through Invoke 0.25 seconds after the win Next button and asks the CMS singleton for
    /// interstitial 8.
    /// </summary>
    void ShowNextInterstitial()
    {
        ZenvirixCMS.Instance.ShowInterstitial(8);
    }
    #endregion

}
