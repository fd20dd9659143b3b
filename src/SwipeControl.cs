/*
 * Turns horizontal drags into a fractional page value: smoothValue follows the finger at
 * partFactor pages per pixel, and a release rounds it into currentValue. Between drags, SmoothDamp
 * eases smoothValue toward currentValue using real-time deltas, so it still moves while timeScale
 * is 0. Taps are told apart from drags by distance, and a tap acts only when press and release hit
 * the same item. Setup derives partFactor from partWidth; with skipAutoSetup the caller has to
 * invoke it.
 */
using UnityEngine;

/// <summary>
/// Swipe control of the world screen (and of Example3DObj): a drag inside mouseRect moves
/// smoothValue, a release snaps currentValue to the nearest part, and otherwise smoothValue eases
/// to currentValue. A tap on an open world opens its level screen; input is ignored while
/// lockControls is set.
/// </summary>
public class SwipeControl : MonoBehaviour
{
    // Squared pixels a press may move and still count as a tap.
    private const float TAP_TOLERANCE = 200f;

    public static bool lockControls = false;

    public bool skipAutoSetup = false;
    public bool clickEdgeToSwitch = true;
    public float partWidth;
    public int startValue = 0;
    public int currentValue = 0;
    public int maxValue;
    public float smoothValue;
    public Rect mouseRect = new Rect(0, 0, 0, 0);
    public float maxSpeed = 20f;

    /// <summary>
    /// Pages per pixel; for example, a partWidth of 400 gives 0.0025.
    /// </summary>
    private float partFactor = 1;
    private float smoothStartPos;
    private float xVelocity;
    private float realtimeStamp;
    private bool pressed;
    private Vector2 startPos;
    private string clickedItem = string.Empty;

    void Start()
    {
        if (!skipAutoSetup)
        {
            Setup();
        }
    }

    public void Setup()
    {
        partFactor = 1 / partWidth;
        currentValue = startValue;
        smoothValue = currentValue;
    }

    public void SetMouseRect(Rect myRect)
    {
        mouseRect = myRect;
    }

    void Update()
    {
        bool dragging = false;
        if (!lockControls)
        {
            if (Input.GetKeyUp(KeyCode.Escape) && !ShopManager.otvorenShop)
            {
                GoBack();
            }

            // GUI rects count y from the top.
            Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if (Input.GetMouseButtonDown(0))
            {
                clickedItem = Manage.RaycastFunction(Input.mousePosition);
                pressed = mouseRect.Contains(pos);
                startPos = pos;
                // Storing the value plus the scaled press x means that while dragging, smoothValue
                // equals the start value minus the finger's scaled travel; dragging 200 pixels
                // left with a factor of 0.0025 adds 0.5.
                smoothStartPos = smoothValue + pos.x * partFactor;
            }
            if (pressed && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                dragging = true;
                // Lets the view overshoot either end by 0.12 of a page while the finger is down.
                smoothValue = Mathf.Clamp(smoothStartPos - pos.x * partFactor, -0.12f, maxValue + 0.12f);
            }
            if (Input.GetMouseButtonUp(0))
            {
                dragging = false;
                // A release close to the press is a tap, even if the press began outside
                // mouseRect; otherwise a drag that began inside snaps to the nearest page, for
                // example 1.6 becomes 2.
                if ((pos - startPos).sqrMagnitude < TAP_TOLERANCE)
                {
                    Tap(Manage.RaycastFunction(Input.mousePosition));
                }
                else if (pressed)
                {
                    currentValue = Mathf.Clamp((int)Mathf.Round(smoothValue), 0, maxValue);
                }
                pressed = false;
            }
        }

        if (!dragging)
        {
            // realtimeStamp is updated every frame, even while locked, so the delta stays one
            // frame long and the easing does not jump after a lock.
            smoothValue = Mathf.SmoothDamp(smoothValue, currentValue, ref xVelocity, 0.3f, maxSpeed, Time.realtimeSinceStartup - realtimeStamp);
        }
        realtimeStamp = Time.realtimeSinceStartup;
    }

    void Tap(string item)
    {
        int world;
        // Release and press have to hit the same item, and no shop may be open.
        if (item != clickedItem || LifeManager_new.shopOpened || ShopManager.otvorenShop)
        {
            return;
        }

        if (item == "HolderButtonBack")
        {
            if (PlaySounds.soundOn)
            {
                PlaySounds.Play_Button_GoBack();
            }
            GameObject.Find("ButtonBack").GetComponent<Animation>().Play();
            GoBack();
        }
        else if (int.TryParse(item, out world) && world >= 0 && world < StagesParser.totalSets)
        {
            if (StagesParser.unlockedWorlds[world])
            {
                if (PlaySounds.soundOn)
                {
                    PlaySounds.Play_Button_OpenLevel();
                }
                StagesParser.currSetIndex = world;
                GameObject.Find("LifeManager").transform.parent = null; // kept on the next scene
                Application.LoadLevel(4);
            }
            else if (PlaySounds.soundOn)
            {
                PlaySounds.Play_Button_LockedLevel_Click();
            }
        }
    }

    void GoBack()
    {
        GameObject.Find("LifeManager").transform.parent = null; // kept on the next scene
        Application.LoadLevel(1);
    }
}
