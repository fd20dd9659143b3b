/*
 * Drives the native ad holder of the level screen, the banner checks and the loading overlay
 * through the simulated engine, and reads the results from Engine.Log, scene objects and
 * Application.OpenedUrls. Serve puts a ready ad into the static NativeAd.Served so that the next
 * load request can fill the holder. Ad, Shown and Loads look their objects up again on every use
 * because the tests reload scenes. Loads counts every load request line in the log, whatever its
 * placement.
 */
using System.Linq;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests : Play
{
    const string Holder = "Canvas/Levels/NativeAdHolder";
    static FacebookNativeAd Ad => Find(Holder).GetComponent<FacebookNativeAd>();
    static bool Shown => Scenes.Get(Holder + "/AnimationHolder").activeSelf;
    /// <summary>
    /// The prefix match counts load requests from any placement, so a load for another screen would
    /// also raise this count.
    /// </summary>
    static int Loads => Engine.Log.Count(l => l.StartsWith("[ads] LoadAd"));

    /// <summary>
    /// Serve has to run before Engine.Load, because the holder asks for an ad in the first frames.
    /// The second test serves nothing before its load and gets a no-fill error instead.
    /// </summary>
    static void Serve() => NativeAd.Served = new NativeAd("served")
    {
        Title = "Jungle Tiles",
        CallToAction = "Install",
        AdChoicesLinkURL = "https://ads.example/choices",
        IconImageURL = "icon.png",
        CoverImageURL = "cover.png",
        AdChoicesImageURL = "choices.png",
    };

    [Fact]
    public void ServedAdFillsTheHolderAndReloadsEveryEightSeconds()
    {
        Serve();
        Engine.Load(Scenes.Levels);
        // Four frames give the scene time to start, request the ad and copy the served fields into
        // the holder's texts and sprites.
        Engine.RunFrames(4);

        Assert.Equal("Jungle Tiles", Ad.title.text);
        Assert.Equal("Install", Ad.callToAction.text);
        Assert.Equal("icon.png", Ad.iconImage.sprite.name);
        Assert.Equal("cover.png", Ad.coverImage.sprite.name);
        Assert.Equal("choices.png", Ad.adChoiceIcon.sprite.name);
        Assert.True(Shown);

        // Eight seconds of game time cause exactly one reload. The Levels placement's load line
        // then appears twice, and the first ad is disposed once.
        Engine.RunSeconds(8);
        Assert.Equal(2, Engine.Log.Count(l => l == "[ads] LoadAd placement_Levels"));
        Assert.Equal(new[] { "[ads] disposed placement_Levels" }, Engine.Log.Where(l => l.StartsWith("[ads] disposed")));
        // The choices icon carries its own Button. Invoking it opens the ad's choices link, which
        // the engine records in Application.OpenedUrls.
        Ad.adChoiceIcon.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { "https://ads.example/choices" }, Application.OpenedUrls);

        Ad.callToActionButton.onClick.Invoke();
        Assert.Contains("Native ad clicked.", Engine.Log);

        // CancelLoading stops the reload timer. Nine more seconds, longer than the eight-second
        // period, add no request, so Loads stays at two.
        Ad.CancelLoading();
        Engine.RunSeconds(9);
        Assert.Equal(2, Loads);
    }

    [Fact]
    public void NoFillHidesTheHolderAndATurnedOffScreenDropsTheAd()
    {
        Engine.Load(Scenes.Levels);
        // The holder is switched on by hand so that the check below proves a failed load hides it
        // again, not that it simply never appeared.
        Scenes.Get(Holder + "/AnimationHolder").SetActive(true);
        Engine.RunFrames(3);
        Assert.False(Shown);
        Assert.Contains("Native ad failed to load with error: no fill", Engine.Log);

        Serve();
        // Pending loading is cancelled first, so the LoadAd below is the only request that can
        // pick up the served ad.
        Ad.CancelLoading();
        Ad.LoadAd();
        // showLevels is cleared after LoadAd but before any frame runs. The served ad then neither
        // fills the title nor shows the holder.
        FacebookNativeAd.showLevels = false;
        Engine.RunFrames(3);
        Assert.Equal("", Ad.title.text);
        Assert.False(Shown);

        FacebookNativeAd.showMainScreen = FacebookNativeAd.showPause = FacebookNativeAd.showFailed = FacebookNativeAd.showCompleted = false;
        // SetAllVariables sets all five show flags back to true, including showLevels, which was
        // cleared above.
        FacebookNativeAd.SetAllVariables();
        Assert.True(FacebookNativeAd.showLevels && FacebookNativeAd.showMainScreen && FacebookNativeAd.showPause && FacebookNativeAd.showFailed && FacebookNativeAd.showCompleted);
    }

    [Fact]
    public void APopupPostponesLoadingAndADelayedLoadStartsLater()
    {
        Engine.Load(Scenes.Levels);
        // One frame lets the scene make its first request, so Loads starts at one.
        Engine.RunFrames(1);
        Ad.CancelLoading();
        // While popupActive_doNotShowAd is set, LoadAd only logs the popup notice and makes no
        // request, so Loads stays at one.
        FacebookNativeAd.popupActive_doNotShowAd = true;
        Ad.LoadAd();
        Assert.Equal(1, Loads);
        Assert.Contains("AKTIVAN POPUP, CEKAJ DA SE SKLONI: Levels", Engine.Log);
        FacebookNativeAd.popupActive_doNotShowAd = false;
        // After the flag is cleared, the next request comes about eight seconds later. At 8.1
        // seconds exactly one more load has happened.
        Engine.RunSeconds(8.1f);
        Assert.Equal(2, Loads);

        Ad.CancelLoading();
        // LoadAdWithDelay(1) waits one second of game time: there is no request at 0.9 seconds and
        // there is one at 1.1.
        Ad.LoadAdWithDelay(1);
        Engine.RunSeconds(0.9f);
        Assert.Equal(2, Loads);
        Engine.RunSeconds(0.2f);
        Assert.Equal(3, Loads);
    }

    [Fact]
    public void ScreensAskForTheBanner()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(1);
        StartLevel(0, 1);
        // Going from the worlds screen into stage 1 of set 0 asks about banner 1 twice in all.
        Assert.Equal(2, Engine.Log.Count(l => l == "[cms] IsBannerAvailable 1"));
    }

    /// <summary>
    /// The overlay is the first child of FakeLoading. Its second child is the part that is checked
    /// for being put at (0, 0, 1).
    /// </summary>
    static GameObject Overlay => Scenes.Get("FakeLoading/Child0");

    [Fact]
    public void LoadingOverlayShowsWhenTheAppIsLeftAndGoesAfterEightSeconds()
    {
        Engine.Load(Scenes.Worlds);
        // Before SetShowFakeLoading has been sent, leaving the app does not show the overlay.
        Engine.SendPause(true);
        Assert.False(Overlay.activeSelf);

        Find("FakeLoading").SendMessage("SetShowFakeLoading");
        // After SetShowFakeLoading, the next leave shows the overlay, puts its second child at (0,
        // 0, 1) and reports that loading started to the CMS.
        Engine.SendPause(true);
        Assert.True(Overlay.activeSelf);
        Assert.Equal(new Vector3(0, 0, 1), Overlay.transform.GetChild(1).position);
        Assert.Contains("[cms] CMSLoadingStarted", Engine.Log);
        Engine.SendPause(false);
        // The overlay stays up for eight seconds after the return: it is still on at 7.9 seconds
        // and gone at 8.1, when the hidden call is logged.
        Engine.RunSeconds(7.9f);
        Assert.True(Overlay.activeSelf);
        Engine.RunSeconds(0.2f);
        Assert.False(Overlay.activeSelf);
        Assert.Contains("[cms] CMSLoadingHidden", Engine.Log);

        // A further leave and return with Time.timeScale at 0 does not bring the overlay back,
        // even after 8.1 seconds.
        Time.timeScale = 0;
        Engine.SendPause(true);
        Engine.SendPause(false);
        Engine.RunSeconds(8.1f);
        Assert.False(Overlay.activeSelf);

        Engine.SendPause(true);
        // SetShowFakeLoading sent while the app is already left does not show the overlay at once.
        Find("FakeLoading").SendMessage("SetShowFakeLoading");
        Assert.False(Overlay.activeSelf);
    }

    [Fact]
    public void OverlayPartsMoveInFrontOfTheCameraAfterASceneLoad()
    {
        Engine.Load(Scenes.Worlds);
        Scenes.Get("FakeLoading/Child0/Child0").transform.position = new Vector3(5, 5, 5);
        Scenes.Get("FakeLoading/Child0/Child1").transform.position = new Vector3(5, 5, 5);
        // LifeManager is detached before the scene load, and both overlay parts were moved away.
        // After loading Levels both parts are back at (0, 0, 1), so the reposition happens on the
        // load itself.
        Find("LifeManager").transform.parent = null;
        Engine.Load(Scenes.Levels);
        Assert.Equal(new Vector3(0, 0, 1), Scenes.Get("FakeLoading/Child0/Child0").transform.position);
        Assert.Equal(new Vector3(0, 0, 1), Scenes.Get("FakeLoading/Child0/Child1").transform.position);
    }
}
