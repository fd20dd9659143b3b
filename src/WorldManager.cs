/*
 * Drives a world-selection screen. At Awake it marks each world locked or unlocked by cumulative
 * star thresholds, fills in star and coin labels, and plays intro animations, reading and writing
 * progress kept in StagesParser statics. Start then pins the back-button and total bars to the top
 * screen corners, moves the LifeManager object under the back button, and sets up a SwipeControl
 * whose range spans the world array. Each frame, Update slides the worlds horizontally from the
 * swipe's smoothed value, while coroutines hold swipe input locked as world animations play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WorldManager : MonoBehaviour {

    /// <summary>
    /// initWorlds indexes this up to StagesParser.totalSets, so it needs at least that many entries
    /// before Awake; each entry's first child carries the Animation played on it.
    /// </summary>
    public Transform[] obj = new Transform[0];
    public float maxXPos = 14;
    public float swipeSmoothFactor = 1.0f;
    public SwipeControl swipeCtrl;
    private GameObject clickedOnObj;
    public float minXPos;
    public float xDist;
    private float xDistFactor;
    private float rememberYPos;
    public GameObject worldPrefab;
    public Sprite[] arrayOfWorlds = new Sprite[0];

    int worldCounter = 0;
    TextMesh txtTotalStatistics;
    string totalCoins;

    TextMesh lives1_1;
    TextMesh lives1_2;
    TextMesh lives2_1;
    TextMesh lives2_2;

    TextMesh livesTimer;

    /// <summary>
    /// Shown as the star total a locked world needs. It starts at set 0's requirement and grows
    /// after each later set, so at world i it equals the sum of the requirements of sets 0 to i-1,
    /// the same as potrebneZvezdice.
    /// </summary>
    int starCounter = StagesParser.SetsInGame[0].StarRequirement;
    Vector3 btnBackPos;
    Vector3 totalBarPos;

    /// <summary>
    /// Running sum of StarRequirement over sets already looped; world i &gt; 0 unlocks when this is
    /// at most StagesParser.currentStars.
    /// </summary>
    int potrebneZvezdice = 0;

    void Awake()
    {
        initWorlds();
    }

    void Start () {
        ShopManager.RescaleShop();
        // When the pref key exists, the LifeManager_new statics are restored from saved strings.
        if (PlayerPrefs.HasKey("otisaoDaLajkuje"))
        {
            LifeManager_new.lokacijaProvere = "FreeCoins";
            LifeManager_new.stranica = PlayerPrefs.GetString("stranica");
            LifeManager_new.IDstranice = PlayerPrefs.GetString("IDstranice");
        }
        // Uses integer division: at 1920x1080 (aspect 1.78) the point is (128, 1087), just above
        // the top edge; narrower screens use the smaller /250 offset.
        if (Camera.main.aspect >= 1.77f)
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Vector3.zero.x + Screen.width / 15, Screen.height + Screen.height / 150, 1));
        else
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Vector3.zero.x + Screen.width / 15, Screen.height + Screen.height / 250, 1));

        GameObject.Find("HolderButtonBack").transform.position = new Vector3(btnBackPos.x, btnBackPos.y, -1.0f);

        // LifeManager is halved in scale and told to ToggleExtension, then reparented under the
        // back button and aligned with CoinsBar's local height.
        GameObject.Find("LifeManager").transform.localScale = Vector3.one * 0.5f;
        GameObject.Find("LifeManager").SendMessage("ToggleExtension", true);
        GameObject.Find("LifeManager").transform.parent = GameObject.Find("HolderButtonBack").transform;
        GameObject.Find("LifeManager").transform.localPosition = new Vector3(5.8f, GameObject.Find("CoinsBar").transform.localPosition.y, 0);
        // Start runs after Awake, so this TotalMoney pref value replaces the currentMoney text
        // initWorlds wrote.
        GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();

        if (Camera.main.aspect >= 1.77f)
            totalBarPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height + Screen.height / 150, 1));
        else
            totalBarPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height + Screen.height / 250, 1));

        GameObject.Find("HolderTotalBar").transform.position = new Vector3(totalBarPos.x, totalBarPos.y, -1.0f);

        xDist = maxXPos - minXPos;
		xDistFactor = 1.0f / xDist;
		
		if (!swipeCtrl)
			swipeCtrl = this.gameObject.AddComponent<SwipeControl>();
		
		swipeCtrl.skipAutoSetup = true;
        swipeCtrl.clickEdgeToSwitch = false;
		
		swipeCtrl.SetMouseRect(new Rect(0, 0, Screen.width, Screen.height));
		// maxValue is the last world index, partWidth splits the screen width into that many
		// steps, and startValue opens the swipe at the current set.
		swipeCtrl.maxValue = obj.Length - 1;
		swipeCtrl.currentValue = 0;
		swipeCtrl.startValue = StagesParser.currSetIndex;
        swipeCtrl.partWidth = Screen.width / swipeCtrl.maxValue;
		swipeCtrl.Setup();
        // Replaces the inspector value: with n worlds each step is 1/(n-1) of xDist, which Update
        // uses as the world spacing.
        swipeSmoothFactor = 1f / swipeCtrl.maxValue;

        ZenvirixCMS.Instance.IsBannerAvailable(1);
    }

    private void showHideWorldBgd(int worldInd, bool showWorldBgd)
    {
        // World roots are found by their index as name; the world picture and the LockedWorld
        // overlay are set to opposite states.
        GameObject.Find(worldInd + "/HolderWorld/BoardWorld/HolderWorldsPictures/WorldBg" + (worldInd + 1)).SetActive(showWorldBgd);
        GameObject.Find(worldInd + "/HolderWorld/BoardWorld/HolderWorldsPictures/LockedWorld").SetActive(!showWorldBgd);
    }

    private void initWorlds()
    {
        // Set 0 is always unlocked. Example: requirements 10, 20, 30 with 25 stars unlock set 1
        // (needs 10) and lock set 2, which shows 30.
        for (int i = 0; i < StagesParser.totalSets; i++)
        {
            if (i > 0)
            {
                if (potrebneZvezdice <= StagesParser.currentStars)
                {
                    showHideWorldBgd(i, true);
                    GameObject.Find(i + "/HolderWorld/WorldStarsText").GetComponent<TextMesh>().text = StagesParser.SetsInGame[i].CurrentStarsInStage + "/" +
                        StagesParser.SetsInGame[i].TotalStarsInStage;
                    GameObject.Find(i + "/HolderWorld/WorldLevelStar").GetComponent<Renderer>().enabled = true;
                    StagesParser.unlockedWorlds[i] = true;
                    StagesParser.lastUnlockedWorldIndex = i;
                }
                else
                {
                    showHideWorldBgd(i, false);
                    GameObject.Find(i + "/HolderWorld/WorldStarsText").GetComponent<TextMesh>().text = StagesParser.SetsInGame[i].CurrentStarsInStage + "/" +
                        StagesParser.SetsInGame[i].TotalStarsInStage;
                    GameObject.Find(i + "/HolderWorld/BoardWorld/HolderWorldsPictures/LockedWorld/RequiredStarsHolder/RequiredStarsText").GetComponent<TextMesh>().text = starCounter.ToString();
                    Color starsTextColor = GameObject.Find(i + "/HolderWorld/WorldStarsText").GetComponent<TextMesh>().color;
                    // Locked worlds dim their star text and star sprite to half alpha.
                    GameObject.Find(i + "/HolderWorld/WorldStarsText").GetComponent<TextMesh>().color = new Color(starsTextColor.r, starsTextColor.g, starsTextColor.b, 0.5f);
                    GameObject.Find(i + "/HolderWorld/WorldLevelStar").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
                    StagesParser.unlockedWorlds[i] = false;
                }
                starCounter += StagesParser.SetsInGame[i].StarRequirement;
            }
            else
            {
                StagesParser.unlockedWorlds[i] = true;
                showHideWorldBgd(i, true);
                GameObject.Find(i + "/HolderWorld/WorldStarsText").GetComponent<TextMesh>().text = StagesParser.SetsInGame[i].CurrentStarsInStage + "/" +
                        StagesParser.SetsInGame[i].TotalStarsInStage;
                GameObject.Find(i + "/HolderWorld/WorldLevelStar").GetComponent<Renderer>().enabled = true;
            }

            // Every world plays its intro and keeps swipe input locked until that animation ends.
            obj[i].GetChild(0).GetComponent<Animation>().Play("ShowWorldBox");
            StartCoroutine(checkForLock(i));

            potrebneZvezdice += StagesParser.SetsInGame[i].StarRequirement;
        }

        for (int i = 0; i < StagesParser.totalSets; i++)
        {
            // An unlocked world with no stars and none on its first stage gets NewWorld, played
            // once the current set's animation stops.
            if (StagesParser.SetsInGame[i].CurrentStarsInStage == 0 && StagesParser.SetsInGame[i].starsPerStage[0] == 0 &&
                StagesParser.unlockedWorlds[i])
            {
                Animation anim = obj[StagesParser.currSetIndex].GetChild(0).GetComponent<Animation>();
                StartCoroutine(PlayAndWaitForAnimation(anim, i, "NewWorld", false, -1));
            }
        }
       
		txtTotalStatistics = GameObject.Find("HolderTotalBar/TotalBar/TotalBarText").GetComponent<TextMesh>();
        txtTotalStatistics.text = StagesParser.currentStars + "/" + StagesParser.totalStars;

        GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>().text = StagesParser.currentMoney.ToString();
    }

  

    /// <summary>
    /// The do-while locks controls for at least one frame and re-sets the static flag each frame
    /// while the animation plays, then clears it.
    /// </summary>
    private IEnumerator checkForLock(int index)
    {
        do
        {
            SwipeControl.lockControls = true;
            yield return null;
        } while (obj[index].GetChild(0).GetComponent<Animation>().isPlaying);
        SwipeControl.lockControls = false;
    }

    /// <summary>
    /// Polls isPlaying every two frames; once stopped, it either loads scene indexOfSceneToLoad or
    /// plays animationToPlay on world objIndex.
    /// </summary>
    private IEnumerator PlayAndWaitForAnimation(Animation animation, int objIndex, string animationToPlay,
        bool loadAnotherScene, int indexOfSceneToLoad)
    {
        do
        {
            yield return null;
            yield return null;
        } while (animation.isPlaying);

        if (loadAnotherScene)
            Application.LoadLevel(indexOfSceneToLoad);
        else
            obj[objIndex].GetChild(0).GetComponent<Animation>().Play(animationToPlay);
    }

    
    /// <summary>
    /// Replaces the world array and sets each renderer's material alpha to 0.2, keeping its RGB.
    /// </summary>
    public void setObjs(Transform[] trans)
    {
        obj = trans;

        for (int i = 0; i < obj.Length; i++)
        {
            obj[i].GetComponent<Renderer>().material.color = new Color(obj[i].GetComponent<Renderer>().material.color.r,
                                                                       obj[i].GetComponent<Renderer>().material.color.g,
                                                                       obj[i].GetComponent<Renderer>().material.color.b, 0.2f);
        }
        
    }

    void Update () {
		for (int i = 0; i < obj.Length; i++) {
			// x = minXPos + (i - smoothValue) * xDist / (n - 1), so the world at the swipe value
			// sits at minXPos. Example: minXPos 0, maxXPos 14, three worlds and smoothValue 1 give
			// x = -7, 0, 7.
			obj[i].position = new Vector3(minXPos + i * (xDist * swipeSmoothFactor) - (swipeCtrl.smoothValue * swipeSmoothFactor * xDist), obj[i].position.y, obj[i].position.z);			
		}
	}
}
