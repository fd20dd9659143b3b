/*
 * Loads a native ad for placementID and fills a UI panel with its title, call-to-action, icon,
 * cover and AdChoices images. LoadAd replaces any previous ad, wires the load and failure
 * callbacks, and reschedules itself every 8 seconds, so the ad keeps refreshing until
 * CancelLoading. Static per-screen flags, matched against the parent object's name, can stop a
 * finished load from being shown. The image downloads finish after the load callback, so OnGUI
 * copies the sprites into the Images once they exist.
 */
using UnityEngine;
using System;
using AudienceNetwork;
using PathologicalGames;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
public class FacebookNativeAd : MonoBehaviour {

    /// <summary>
    /// These flags are shared by every instance and are read only inside the load callback. A false
    /// flag hides nothing already on screen; it only stops the next completed load from showing.
    /// SetAllVariables sets all of them back to true.
    /// </summary>
    public static bool showMainScreen = true;
    public static bool showLevels = true;
    public static bool showPause = true;
    public static bool showFailed = true;
    public static bool showCompleted = true;

    private NativeAd nativeAd;


    [Header("ID:")]
    public string placementID;


    [Header("Text:")]
    public Text title;

    // IMAGES

    [Header("Images:")]
    public bool hasCoverImage;
    public Image coverImage;
    public Image iconImage;

    [Header("Buttons:")]
    public Text callToAction;
    public Button callToActionButton;
    public Image adChoiceIcon;

    private string adChoiceLink;

    /// <summary>
    /// While true, LoadAd creates no ad and only checks again 8 seconds later.
    /// </summary>
    public static bool popupActive_doNotShowAd;

    private void Awake()
    {
        Debug.Log("Native ad ready to load.");

    }

    /// <summary>
    /// Polled on every GUI event because the sprites arrive from coroutines some time after the
    /// load. Each sprite is copied only once it is non-null.
    /// </summary>
    void OnGUI()
    {
        
        if(this.hasCoverImage && (this.nativeAd != null && this.nativeAd.CoverImage != null))
        {
            this.coverImage.sprite = this.nativeAd.CoverImage;
        }

        if ((this.nativeAd != null && this.nativeAd.IconImage != null))
        {
            this.iconImage.sprite = this.nativeAd.IconImage;
        }

        if (this.nativeAd != null && this.nativeAd.AdChoicesImage != null)
        {
            this.adChoiceIcon.sprite = this.nativeAd.AdChoicesImage;
        }


    }

    void OnDestroy()
    {
        if (this.nativeAd)
        {
            this.nativeAd.Dispose();
        }
        Debug.Log("NativeAdTest was destroyed!");
    }

    public static void SetAllVariables()
    {
        showMainScreen = true;
        showLevels = true;
        showPause = true;
        showFailed = true;
        showCompleted = true;
    }

    public void LoadAd() {

        Debug.Log("POZVAN LOAD AD ZA: " + transform.parent.name);
        if(!FacebookNativeAd.popupActive_doNotShowAd) {
        // The ad of the previous load is released before a new one replaces it.
        if (this.nativeAd)
        {
            this.nativeAd.Dispose();
        }
        NativeAd nativeAd = new NativeAd(this.placementID);
        this.nativeAd = nativeAd;

        // The call-to-action button is the only clickable element registered with the ad.
        this.nativeAd.RegisterGameObjectForImpression(gameObject, new[] {this.callToActionButton});

        this.nativeAd.NativeAdDidLoad = () => {

            Debug.Log("POZVAN DID LOAD ZA : " + transform.parent.name);

            // The parent name picks which flag applies: exact names for most screens, and a
            // substring match for any name containing LevelCompleted.
            if (!FacebookNativeAd.showMainScreen && transform.parent.name.Equals("MainScreen"))
            {
                Debug.Log("POZVAN MAIN SCREEN LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }
            else if (!FacebookNativeAd.showLevels && transform.parent.name.Equals("Levels"))
            {
                Debug.Log("POZVAN BANANA SHOP LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }
            else if (!FacebookNativeAd.showPause && transform.parent.name.Equals("PausePopup"))
            {
                Debug.Log("POZVAN PAUSE LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }
            else if (!FacebookNativeAd.showFailed && transform.parent.name.Equals("LevelFailed"))
            {
                Debug.Log("POZVAN FAILED LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }
            else if (!FacebookNativeAd.showCompleted && transform.parent.name.Contains("LevelCompleted"))
            {
                Debug.Log("POZVAN COMPLETED LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }
            else if (!FacebookNativeAd.showCompleted && transform.parent.name.Contains("LevelCompleted169"))
            {
                Debug.Log("POZVAN COMPLETED LOAD AD NAKON CANCEL INVOKE, IZLAZI");
                return;
            }


            // The downloads run as coroutines on this component, and OnGUI picks up their results.
            StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));
            StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));
            StartCoroutine(nativeAd.LoadAdChoicesImage(nativeAd.AdChoicesImageURL));

            title.text = nativeAd.Title;
            callToAction.text = nativeAd.CallToAction;
            this.adChoiceLink = nativeAd.AdChoicesLinkURL;

            // Clearing listeners first keeps repeated loads from stacking OpenLink handlers on the
            // button.
            this.adChoiceIcon.GetComponent<Button>().onClick.RemoveAllListeners();
            this.adChoiceIcon.GetComponent<Button>().onClick.AddListener(() => { this.OpenLink(); });


            if (!transform.Find("AnimationHolder").gameObject.activeSelf) {
                transform.Find("AnimationHolder").gameObject.SetActive(true);
                }
            Debug.Log("PRIKAZANA REKLAMA ZA: " + transform.parent.name);
        };
        // On failure the panel content under AnimationHolder is hidden until a later load
        // succeeds.
        this.nativeAd.NativeAdDidFailWithError = ((String error) =>
        {
            Debug.Log("Native ad failed to load with error: " + error);

            if (transform.Find("AnimationHolder").gameObject.activeSelf)
            {
                transform.Find("AnimationHolder").gameObject.SetActive(false);
            }


        });
        this.nativeAd.NativeAdWillLogImpression = (() =>
        {
            Debug.Log("Native ad logged impression.");
        });
        this.nativeAd.NativeAdDidClick = (() =>
        {
            Debug.Log("Native ad clicked.");
        });

        this.nativeAd.LoadAd();
        // Each call queues the next one, so the refresh loop runs until CancelLoading removes the
        // pending call.
        Invoke("LoadAd", 8);

        } else {
            Debug.Log("AKTIVAN POPUP, CEKAJ DA SE SKLONI: " + transform.parent.name);
            Invoke("LoadAd", 8);
        }

    }

    public void LoadAdWithDelay(float time) {
        Invoke("LoadAd", time);
    }

    /// <summary>
    /// This only stops pending calls. A request already sent can still finish, and the show flags
    /// decide whether it is displayed.
    /// </summary>
    public void CancelLoading() {
        CancelInvoke("LoadAd");
    }

    public void OpenLink()
    {
        Application.OpenURL(this.adChoiceLink);
    }

}
