/*
 * Builds the level-select screen for the current stage set and keeps its panels moving with
 * swipes. Awake places the header holders and shows ten level boards as locked or open, with
 * leaves, numbers and stars read from StagesParser. Start moves LifeManager under the back-button
 * holder, sets up a SwipeLevels control sized to obj, and loads the native ad. Each frame, Update
 * plays star animations once when StagesParser.animate is set for this set, then lays out obj from
 * the swipe's smoothed value. The prefix path is shared state: animateOneStar rewrites it, and
 * every later Find uses the new root.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




public class LevelManager : MonoBehaviour
{ 
    public SwipeLevels swipeCtrl;
    public float swipeSmoothFactor=1.0f;
    /// <summary>
    /// Panels placed side by side in Update; its length becomes the swipe's maxValue.
    /// </summary>
    public Transform[] obj = new Transform[0];
    public Sprite[] arrayOfWorlds=new Sprite[0];
    /// <summary>
    /// Root of every level-board path, such as Grid1/3/HolderLevelBoard; animateOneStar overwrites
    /// it, and the change persists.
    /// </summary>
    public string prefix="Grid1/";
    public Sprite[] arrayOfLeafs = new Sprite[0];

    private GameObject clickedOnObj;
    /// <summary>
    /// x of panel 0 when the swipe value is 0; xDist is the gap between neighbouring panels.
    /// </summary>
    public float minXPos;
    public float maxXPos;
    public float xDist;
    private float xDistFactor;
    private float rememberYPos;

    

    private TextMesh txtTotalStatistics;
    private TextMesh txtCurrentWorldName;
    private TextMesh txtCurrentWorldNameShadow;

    private int currentLevelStars;
   
    private Vector3 btnBackPos;

    Transform canvas;

    void Awake()
    {
        initLevels();
        // Found here so that Start, which runs after Awake, can reach the ad holder through it.
        canvas = GameObject.Find("Canvas").transform;
        GameObject holderLife = GameObject.Find("LifeManager/LifeMenagerAnimationHolder/HolderLife");
        holderLife.transform.localPosition= new Vector3(holderLife.transform.localPosition.x,holderLife.transform.localPosition.y,-5f);

    }


   

    private void initLevels()
    {
        // Pins Grid1 to y -2.5 and keeps its x.
        GameObject.Find("Grid1").transform.position = new Vector2(GameObject.Find("Grid1").transform.position.x, -2.5f);
        // Wide screens (aspect 1.77 or more) use a smaller offset above the top edge. Screen sizes
        // are ints, so the offsets are whole pixels: for a height of 1080, 1080/150 is 7 and
        // 1080/250 is 4. The point sits at a fifteenth of the width from the left.
        if (Camera.main.aspect >= 1.77f)
        {
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Vector3.zero.x + Screen.width / 15, Screen.height + (Screen.height / 150), 1)) + Vector3.forward * 5f;

        }
        else
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Vector3.zero.x + Screen.width / 15, Screen.height + (Screen.height / 250), 1)) + Vector3.forward * 5f;
        // The z from ScreenToWorldPoint plus 5 is discarded here, and the holder goes to z -1.
        GameObject.Find("HolderButtonBack").transform.position = new Vector3(btnBackPos.x, btnBackPos.y, -1);


        // Same offsets as above, taken at the right screen edge for the total-stars bar.
        if (Camera.main.aspect >= 1.77f)
        {
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width , Screen.height + (Screen.height / 150), 1)) + Vector3.forward * 5f;

        }
        else
            btnBackPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height + (Screen.height / 250), 1)) + Vector3.forward * 5f;
        GameObject.Find("HolderTotalBar").transform.position = new Vector3(btnBackPos.x, btnBackPos.y, -1);

        // PlayerPrefs.GetInt returns 0 when TotalMoney was never saved.
        GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();

        // Each grid holds ten boards, named 0 to 9 under prefix. A star count of -1 marks a locked
        // level; any other value opens the board.
        for (int i = 0; i < 10; i++)
        {
            currentLevelStars = StagesParser.SetsInGame[StagesParser.currSetIndex].GetStarOnStage(i);


            if (currentLevelStars == -1)
            {
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelClose").SetActive(true);
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelsOpen").SetActive(false);
            }
            else
            {
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelClose").SetActive(false);
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelsOpen").SetActive(true);
                // Board names are 0-based, and the number shown is 1-based: board 0 reads 1.
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelsOpen/LevelsNumberTextUp").GetComponent<TextMesh>().text = (i + 1) + "";
                GameObject.Find(prefix + i + "/HolderLevelBoard/LevelsOpen/LevelsNumberTextDown").GetComponent<TextMesh>().text = (i + 1) + "";
                // Random.Range with ints leaves out its upper bound, so the index is 0 to 3.
                setLeafs(Random.Range(0, 4), i);
                setStarsToLevelObj(i, currentLevelStars);
            }
        }
        txtTotalStatistics = GameObject.Find("HolderTotalBar/TotalBar/TotalBarText").GetComponent<TextMesh>();

        // Shown as current/total, for example 12/30.
        txtTotalStatistics.text = StagesParser.SetsInGame[StagesParser.currSetIndex].CurrentStarsInStage + "/" + StagesParser.SetsInGame[StagesParser.currSetIndex].TotalStarsInStage;



        // World

        GameObject.Find("World").transform.Find("WorldNumber" + (StagesParser.currSetIndex+ 1)).gameObject.SetActive(true);
        // Set index 0 turns on WorldNumber1 and its first child.
        GameObject.Find("World").transform.Find("WorldNumber" + (StagesParser.currSetIndex + 1)).GetChild(0).gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides three of the four leaves, so only the one at (leafPos + 3) % 4 stays visible. For
    /// leafPos 2 it hides 2, 3 and 0 and keeps 1. arrayOfLeafs needs at least four entries, because
    /// its sprite names are the child object names.
    /// </summary>
    void setLeafs(int leafPos, int levelIndex)
    {
        
        GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/" + arrayOfLeafs[leafPos].name).SetActive(false);
        GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/" + arrayOfLeafs[(leafPos + 1) % 4].name).SetActive(false);
        GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/" + arrayOfLeafs[(leafPos + 2) % 4].name).SetActive(false);

    }
    /// <summary>
    /// Shows the first numOfStars star holders and hides the rest. -1, or any value outside 0 to 3,
    /// leaves the stars untouched.
    /// </summary>
    void setStarsToLevelObj(int levelIndex, int numOfStars)
    {

        switch (numOfStars)
        {
            case -1:
                break;
            case 0:
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1").SetActive(false);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2").SetActive(false);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3").SetActive(false);
                break;
            case 1:
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1").SetActive(true);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2").SetActive(false);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3").SetActive(false);
                break;
            case 2:
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1").SetActive(true);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2").SetActive(true);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3").SetActive(false);
                break;
            case 3:
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1").SetActive(true);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2").SetActive(true);
                GameObject.Find(prefix + levelIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3").SetActive(true);
                break;
        }


    }
    void Start() {

        ShopManager.RescaleShop();
        GameObject.Find("LifeManager").transform.localScale = Vector3.one * 0.5f;
        GameObject.Find("LifeManager").SendMessage("ToggleExtension", true);
        // Reparenting must come before the next line, so that its localPosition is measured in
        // HolderButtonBack's space. Awake has already placed that holder. The y is copied from
        // CoinsBar's local y.
        GameObject.Find("LifeManager").transform.parent = GameObject.Find("HolderButtonBack").transform;
       GameObject.Find("LifeManager").transform.localPosition = new Vector3(5.8f, GameObject.Find("CoinsBar").transform.localPosition.y, 0f);
        xDistFactor = 0;
        // Adds a SwipeLevels when none is assigned in the inspector.
        if (!swipeCtrl)
        {
            swipeCtrl = gameObject.AddComponent<SwipeLevels>();
        }
        swipeCtrl.skipAutoSetup = true;
        swipeCtrl.clickEdgeToSwitch = false;
        swipeCtrl.SetMouseRect(new Rect(0, 0, Screen.width, Screen.height));
        // One swipe step per panel. With 4 panels on a 1920-pixel screen, partWidth is 480.
        swipeCtrl.maxValue = obj.Length;
        // Restores the grid position last stored for this set.
        swipeCtrl.currentValue = StagesParser.currWorldGridIndex[StagesParser.currSetIndex];
        swipeCtrl.startValue = 0;
        swipeCtrl.partWidth = Screen.width / swipeCtrl.maxValue;
        // skipAutoSetup is set above, so Setup runs here, after all the fields are filled.
        swipeCtrl.Setup();
        // Overrides any inspector value; Update uses it to widen the spacing by 8 percent.
        swipeSmoothFactor = 1.08f;

        FacebookNativeAd.showLevels = true;
        canvas.Find ("Levels/NativeAdHolder").GetComponent<FacebookNativeAd> ().LoadAd (); 

    }

    void Update()
    {
        // Defaults to -1 when setIndex is missing, so no animation runs.
        int ind = PlayerPrefs.GetInt("setIndex", -1);
        if (StagesParser.animate > 0 && ind == StagesParser.currSetIndex)
        {
            Debug.Log("Uso u animiraj");
            // br is the star count saved before the level; brNov is the count now reached.
            int br = PlayerPrefs.GetInt("currStars");
            int brNov = StagesParser.starsGained;
            // Set to -1 so the animation runs only once per result.
            StagesParser.animate = -1;
            StagesParser.starsGained = brNov;
            // The skip flag suppresses a single animation and is then cleared.
            if (!StagesParser.nemojDaAnimirasZvezdice)
            {
                if (brNov > 0)
                {
                    animateNewStars(StagesParser.currSetIndex, StagesParser.currStageIndex, br, brNov);
                }
            }
            else
            {
                StagesParser.nemojDaAnimirasZvezdice = false;
            }
        }

        for (int i = 0; i < obj.Length; i++)
        {
            // Reduces to minXPos + (i - smoothValue) * xDist * swipeSmoothFactor. For xDist 10,
            // factor 1.08 and smoothValue 1, panel 1 sits at minXPos and panel 0 at minXPos -
            // 10.8. y is forced to 0, and z is kept.
            obj[i].position = new Vector3(minXPos + (i * (xDist * swipeSmoothFactor)) - swipeCtrl.smoothValue * swipeSmoothFactor * xDist, 0, obj[i].position.z);
        }
    }

    IEnumerator PlayAndWaitForAnimation(Animation animation, bool loadAnotherScene, int indexOfSceneToLoad,int starInd)
    {
        animation.Play();
        // do-while waits at least two frames, even if the animation ends at once, and two frames
        // between each isPlaying check.
        do
        {
          
            yield return null; // pause and continue next frame
            yield return null;
        }
        while (animation.isPlaying);
        // Moves the finished star's shine off-screen to x -100.
        if (starInd == 1)
        {
            GameObject.Find(prefix+StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1/HolderShine/Shine").transform.position=new Vector2(-100,0);
        }

        else if (starInd ==2)
        {
            GameObject.Find(prefix + StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2/HolderShine/Shine").transform.position = new Vector2(-100, 0);
        }

        else if (starInd == 3)
        {
            GameObject.Find(prefix + StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3/HolderShine/Shine").transform.position = new Vector2(-100, 0);
        }

        if (loadAnotherScene)
        {
            // Loads by build index, only after the animation is done.
            Application.LoadLevel(indexOfSceneToLoad);
        }
    }

  
    void animateNewStars(int currWorld, int currLevel, int currStars,int starsGained)
    {

        // Animates only the newly earned stars: with 1 star before and 3 now, it animates stars 2
        // and 3. If starsGained is not above currStars, nothing plays.
        for (int i = currStars + 1; i <= starsGained; i++)
        {
            animateOneStar(i);
        }
    }
  
    void animateOneStar(int starIndex)
    {
            // Stages above 9 are looked up under Grid2/, still by their full index, such as
            // Grid2/12. The new prefix stays in effect for later lookups.
            if (StagesParser.currStageIndex > 9)
            {
                prefix = "Grid2/";
            }
            else
                prefix = "Grid1/";
        switch (starIndex)
        {
            // Each case lights the shine, plays the holder's named clip and starts its particles.
            case 1:
                GameObject.Find(prefix + StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar1/HolderShine/Shine").GetComponent<Renderer>().enabled = true;
                GameObject.Find(prefix + StagesParser.currStageIndex
                        + "/HolderLevelBoard/LevelsOpen/HolderStar1").GetComponent<Animation>().Play("Star1Animation");
                GameObject.Find(prefix + StagesParser.currStageIndex
                + "/HolderLevelBoard/LevelsOpen/HolderStar1/Stars1Partikli").GetComponent<ParticleSystem>().Play();
                break;
            case 2:
                GameObject.Find(prefix + StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar2/HolderShine/Shine").GetComponent<Renderer>().enabled = true;
                GameObject.Find(prefix + StagesParser.currStageIndex
                        + "/HolderLevelBoard/LevelsOpen/HolderStar2").GetComponent<Animation>().Play("Star2Animation");
                GameObject.Find(prefix + StagesParser.currStageIndex
                        + "/HolderLevelBoard/LevelsOpen/HolderStar2/Stars2Partikli").GetComponent<ParticleSystem>().Play();
                break;
            case 3:
                // The third star's shine is looked up under the name Shine3, not Shine.
                GameObject.Find(prefix + StagesParser.currStageIndex + "/HolderLevelBoard/LevelsOpen/HolderStar3/HolderShine/Shine3").GetComponent<Renderer>().enabled = true;
                GameObject.Find(prefix + StagesParser.currStageIndex
                            + "/HolderLevelBoard/LevelsOpen/HolderStar3").GetComponent<Animation>().Play("Star3Animation");
                GameObject.Find(prefix + StagesParser.currStageIndex
                        + "/HolderLevelBoard/LevelsOpen/HolderStar3/Stars3Partikli").GetComponent<ParticleSystem>().Play();
                break;
           

        }
    }
}
