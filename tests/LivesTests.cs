/*
 * Exercises the lives of LifeManager_new: the count, the refill clock and its saved deadline,
 * saving and notifications when the app is left, catching up on return, buying lives, the
 * no-more-lives popup, the free coins card and rewards for a liked page. It also checks the older
 * LifeManager's catch-up and the Play_/Stop_ pairs of PlaySounds. Results come from TextMesh
 * labels, PlayerPrefs, an animator's playing clip and the recorded Android calls.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LivesTests : Play
{
    const string Holder = "LifeManager/LifeMenagerAnimationHolder/";
    static string Clock => Scenes.Get(Holder + "HolderLife/GamePlayLifeHole/TextLifeClock").GetComponent<TextMesh>().text;
    static string Lives => Scenes.Get(Holder + "HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1").GetComponent<TextMesh>().text;
    static string Played => Scenes.Get(Holder.TrimEnd('/')).GetComponent<Animator>().playing;
    static GameObject NoMoreLives => Scenes.Get(Holder + "HolderNoMoreLives");
    static void Send(string message) => Find("LifeManager").SendMessage(message);
    static bool Called(string method, params object[] args) => AndroidJavaObject.Calls.Any(c => c.method == method && c.args.SequenceEqual(args));

    /// <summary>
    /// Rebuilds a DateTime from six int keys that share a suffix. With no suffix they hold the
    /// refill deadline written by ReduceLife; with suffix M the test writes the moment the app was
    /// left, which the return reads.
    /// </summary>
    static DateTime SavedTime(string suffix) => new DateTime(PlayerPrefs.GetInt("year" + suffix), PlayerPrefs.GetInt("month" + suffix),
        PlayerPrefs.GetInt("day" + suffix), PlayerPrefs.GetInt("hours" + suffix), PlayerPrefs.GetInt("minutes" + suffix), PlayerPrefs.GetInt("seconds" + suffix));

    [Fact]
    public void LosingALifeStartsTheClockThatGivesItBack()
    {
        Engine.Load(Scenes.Worlds);
        Assert.Equal("20", Lives);
        Assert.Equal("MAX", Clock);

        // Each lost life pushes the saved deadline 600 seconds further: about 600 seconds from now
        // at 19 lives and about 1200 at 18. The ranges leave a second for timing.
        Send("ReduceLife");
        Assert.Equal("19", Lives);
        Assert.InRange((SavedTime("") - DateTime.Now).TotalSeconds, 590, 601);
        Send("ReduceLife");
        Assert.InRange((SavedTime("") - DateTime.Now).TotalSeconds, 1190, 1201);
        Engine.RunFrames(3);
        Assert.Equal("10:00", Clock);
        Engine.RunSeconds(1);
        Assert.Equal("09:59", Clock);

        // startCount holds the seconds left on the clock. At 1, a life comes back within 2.1
        // seconds and the clock restarts at 10:00.
        LifeManager_new.startCount = 1;
        Engine.RunSeconds(2.1f);
        Assert.Equal("19", Lives);
        Assert.Equal("10:00", Clock);
        // Two AddLife calls from 19 stop at 20, show MAX and save LIVES as 20.
        Send("AddLife");
        Send("AddLife");
        Assert.Equal(20, LifeManager_new.lifeLeft);
        Assert.Equal("MAX", Clock);
        Assert.Equal(20, PlayerPrefs.GetInt("LIVES"));
    }

    [Fact]
    public void LivesNeverGoBelowZero()
    {
        Engine.Load(Scenes.Worlds);
        // ReduceLife leaves the count at 0 rather than going negative.
        LifeManager_new.lifeLeft = 0;
        Send("ReduceLife");
        Assert.Equal(0, LifeManager_new.lifeLeft);
        Assert.Equal("0", Lives);
    }

    [Fact]
    public void LeavingSavesAndComingBackAddsTheLivesEarnedAway()
    {
        Engine.Load(Scenes.Worlds);
        StagesParser.currentMoney = 1234;
        LifeManager_new.lifeLeft = 5;
        Send("ReduceLife");
        Engine.RunFrames(3);
        LifeManager_new.startCount = 200;
        // Leaving saves the lives, coins and clock. The lives-ready notification is due in (19 -
        // 4) * 600 + 200 = 9200 seconds: the lives still missing after the running one, at 600
        // each, plus the 200 left on the clock. A second notification is set for 86400 seconds.
        Engine.SendPause(true);
        Assert.Equal(4, PlayerPrefs.GetInt("LIVES"));
        Assert.Equal(1234, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal(200f, PlayerPrefs.GetFloat("count"));
        Assert.True(Called("SendNotification", ((19 - 4) * 600 + 200).ToString(), "Your lives are ready! Come back and play!", 11223311));
        Assert.True(Called("SendNotification", "86400", "Bobo is waiting for new adventures!", 11223312));

        DateTime left = DateTime.Now.AddSeconds(-1500);
        PlayerPrefs.SetInt("yearM", left.Year); PlayerPrefs.SetInt("monthM", left.Month); PlayerPrefs.SetInt("dayM", left.Day);
        PlayerPrefs.SetInt("hoursM", left.Hour); PlayerPrefs.SetInt("minutesM", left.Minute); PlayerPrefs.SetInt("secondsM", left.Second);
        // 1500 seconds away with 4 lives and 200 seconds on the clock: after 200 seconds there are
        // 5 lives, then 1200 seconds add two more for 7, and 100 seconds of the next 600 are used.
        // That leaves 500 seconds, shown as 08:20 or 08:19.
        Engine.SendPause(false);
        Engine.RunFrames(2);
        Assert.Equal(7, LifeManager_new.lifeLeft);
        Assert.Matches("08:(19|20)", Clock);
        Assert.True(Called("CancelNotification", 11223313));

        AndroidJavaObject.Calls.Clear();
        LifeManager_new.lifeLeft = 10;
        // On quit, LIVES is saved as the current 10.
        Engine.SendQuit();
        Assert.False(Called("SendNotification", ((19 - 10) * 600 + (int)LifeManager_new.startCount).ToString(), "Your lives are ready! Come back and play!", 11223311));
        Assert.Equal(10, PlayerPrefs.GetInt("LIVES"));
    }

    [Fact]
    public void PlusButtonsBuyALifeForCoins()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(2);
        // The existing note covers the camera move.
        Camera.main.transform.position = new Vector3(0, 0, -10); // a camera farther back still reaches the buttons
        // At full lives the plus button opens no shop and plays the MaxLives animation.
        Tap("ButtonPlus1");
        Assert.False(LifeManager_new.shopOpened);
        Assert.Equal("MaxLives", Played);

        LifeManager_new.lifeLeft = 18;
        Tap("ButtonPlus1");
        Assert.True(LifeManager_new.shopOpened);
        // With no coins, buying plays NoMoreCoins and leaves the lives unchanged.
        Tap("ButtonPlus2");
        Assert.Equal(18, LifeManager_new.lifeLeft);
        Assert.True(PlaySounds.NoMoreCoins.isPlaying);

        // One life costs 300 coins: 700 becomes 400. The shop stays open until the lives reach 20,
        // and then it closes.
        StagesParser.currentMoney = 700;
        Tap("ButtonPlus2");
        Assert.Equal(19, LifeManager_new.lifeLeft);
        Assert.Equal(400, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal("400", Text("TotalCoinsText_Main"));
        Assert.True(LifeManager_new.shopOpened);
        Tap("ButtonPlus2");
        Assert.Equal(20, LifeManager_new.lifeLeft);
        Assert.False(LifeManager_new.shopOpened);

        LifeManager_new.lifeLeft = 18;
        Tap("ButtonPlus1");
        // A click at (960, 100) and Escape each close the open shop.
        Engine.Click(new Vector3(960, 100));
        Assert.False(LifeManager_new.shopOpened);
        Tap("ButtonPlus1");
        Engine.TapKey(KeyCode.Escape);
        Assert.False(LifeManager_new.shopOpened);
    }

    [Fact]
    public void NoMoreLivesPopupBuysAndClosesBackToTheSceneAd()
    {
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        LifeManager_new.lifeLeft = 19;
        StagesParser.currentMoney = 300;
        PlayerPrefs.SetInt("TotalMoney", 300);
        // The popup shows the saved coins, and its timer label mirrors the lives clock.
        Find("LifeManager").SendMessage("NoMoreLives", true);
        Engine.RunFrames(3);
        Assert.True(NoMoreLives.activeSelf);
        Assert.Equal("300", Scenes.Get(Holder + "HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetComponent<TextMesh>().text);
        Assert.Equal(Clock, Scenes.Get(Holder + "HolderNoMoreLives/HolderTable/Table/Text/NoMoreLives_Timer").GetComponent<TextMesh>().text);

        // Buy takes 19 lives to 20 for the 300 coins, and the popup closes a second later.
        Tap("Buy Button");
        Assert.Equal(20, LifeManager_new.lifeLeft);
        Assert.Equal(0, StagesParser.currentMoney);
        Engine.RunSeconds(1);
        Assert.False(NoMoreLives.activeSelf);

        LifeManager_new.lifeLeft = 0;
        Find("LifeManager").SendMessage("NoMoreLives", true);
        // With no coins, Buy plays NoMoreCoins. The main button sets showLevels back on and asks
        // for the Levels ad again, which appears among the last 12 log lines.
        Tap("Buy Button");
        Assert.Equal("NoMoreCoins", Played);
        FacebookNativeAd.showLevels = false;
        Tap("ButtonMain_NoMoreLives");
        Assert.True(FacebookNativeAd.showLevels);
        Engine.RunSeconds(1);
        Assert.False(NoMoreLives.activeSelf);
        Assert.Contains("POZVAN LOAD AD ZA: Levels", Engine.Log.Skip(Engine.Log.Count - 12));
    }

    [Fact]
    public void NoMoreLivesFromPauseClosesInRealTimeBackToThePauseAd()
    {
        StartLevel(0, 1);
        Tap("Pause");
        LifeManager_new.lifeLeft = 0;
        // Opened with false from the paused level, the popup's main button sets showPause back. It
        // closes in real time while Time.timeScale stays 0.
        Find("LifeManager").SendMessage("showNoMoreLives", false);
        Assert.True(NoMoreLives.activeSelf);
        FacebookNativeAd.showPause = false;
        Tap("ButtonMain_NoMoreLives");
        Assert.True(FacebookNativeAd.showPause);
        Assert.True(Engine.RunUntil(() => !NoMoreLives.activeSelf, 200, realTime: true));
        Assert.Equal(0f, Time.timeScale);

        Vector3 scale = NoMoreLives.transform.localScale;
        // A second show leaves localScale as the first left it.
        Find("LifeManager").SendMessage("showNoMoreLives", false);
        Assert.Equal(scale, NoMoreLives.transform.localScale);
    }

    [Fact]
    public void CoinsBarOpensTheFreeCoinsCardAndEscapeOrItsCloseButtonClosesIt()
    {
        StagesParser.currentMoney = 55;
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        // The coins bar opens the free coins card with the current coins and clears showLevels so
        // the level ad departs.
        Tap("HolderButtonBack/CoinsBar");
        Assert.True(ShopManager.otvorenShop);
        Assert.Equal("55", Text("TextFreeCoinsUp1"));
        Assert.False(FacebookNativeAd.showLevels);

        // Escape closes only the card; two frames later the scene is still Levels. The card's
        // close button closes it as well.
        Engine.TapKey(KeyCode.Escape);
        Assert.False(ShopManager.otvorenShop);
        Assert.False(Scenes.Get("Shop/FreeCoinsCard").activeSelf);
        Engine.RunFrames(2);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
        Tap("HolderButtonBack/CoinsBar");
        Tap("CloseFreeCoinsCard");
        Assert.False(ShopManager.otvorenShop);
        Assert.False(Scenes.Get("Shop/FreeCoinsCard").activeSelf);

        // With shopExists set, the coins bar opens the full shop card instead of the free coins
        // card.
        ShopManager.shopExists = true;
        Tap("HolderButtonBack/CoinsBar");
        Assert.True(Scenes.Get("Shop/ShopCard").activeSelf);
        Tap("CloseShopCard");
        Assert.False(ShopManager.otvorenShop);
    }

    [Fact]
    public void TheTapThatClosesTheCardDoesNotOpenTheLevelUnderIt()
    {
        Restart(0, "3,3,3,0,-1,-1,-1,-1,-1,-1");
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        Tap("HolderButtonBack/CoinsBar");
        // Board 3 is open in this save. The tap that closes the card must not reach it, so a
        // second later the scene is still Levels.
        Tap("CloseFreeCoinsCard");
        Assert.False(ShopManager.otvorenShop);
        Engine.RunSeconds(1);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
    }

    [Fact]
    public void CoinsBarOpensTheCardWhilePausedAndEscapeClosesOnlyTheCard()
    {
        StartLevel(0, 1);
        Tap("Pause");
        // Opening the card from the pause screen clears showPause and plays the departing
        // animation on the pause ad.
        Tap("HolderCoinsBar/CoinsBar");
        Assert.True(ShopManager.otvorenShop);
        Assert.True(Scenes.Get("Shop/FreeCoinsCard").activeSelf);
        Assert.False(FacebookNativeAd.showPause);
        Assert.Equal("NativeAdsDeparting", Scenes.Get("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().playing);

        float x = Find("Monkey").transform.position.x;
        // Escape closes only the card. The pause screen stays up, time stays at 0 and the monkey
        // does not move.
        Engine.TapKey(KeyCode.Escape);
        Engine.RunSeconds(2);
        Assert.False(Scenes.Get("Shop/FreeCoinsCard").activeSelf);
        Assert.True(Scenes.Get("_GameManager/_GUI/HolderPauseScreen").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(x, Find("Monkey").transform.position.x);
    }

    [Fact]
    public void LikedPageIsRewardedOnceWhenTheGameIsLeft()
    {
        using (Web web = new Web())
        {
            StagesParser.currentMoney = 100;
            Engine.Load(Scenes.Worlds);
            Engine.RunFrames(2);
            Tap("HolderButtonBack/CoinsBar");
            // Choosing the page sets otisaoDaLajkuje to 1000. With the Web helper answering, two
            // links are opened, the app page link first.
            Tap("LikeBananaIsland_card");
            Assert.Equal("BananaIsland", LifeManager_new.stranica);
            Assert.Equal(1000, PlayerPrefs.GetInt("otisaoDaLajkuje"));
            Assert.True(Engine.RunUntil(() => Application.OpenedUrls.Count == 2, 200, realTime: true));
            Assert.Equal("fb://page/100000000000001", Application.OpenedUrls[0]);

            // The next leave pays the pending 1000 coins (100 to 1100), marks the page as liked,
            // deletes the pending key and disables the card. The card label shows the new total
            // after the return.
            Engine.SendPause(true);
            Assert.Equal(1100, StagesParser.currentMoney);
            Assert.Equal(1, PlayerPrefs.GetInt("LikeBananaIsland"));
            Assert.False(PlayerPrefs.HasKey("otisaoDaLajkuje"));
            Assert.False(Scenes.Get("Shop/FreeCoinsCard/LikeBananaIsland_card").GetComponent<Collider>().enabled);
            Engine.SendPause(false);
            Engine.RunSeconds(2);
            Assert.Equal("1100", Text("TextFreeCoinsUp1"));

            // A second leave pays nothing more.
            Engine.SendPause(true);
            Assert.Equal(1100, StagesParser.currentMoney);

            // The page app opens: the game is left and comes back, and the web page stays shut.
            Engine.SendPause(false);
            Tap("LikeZenvirix_card");
            Assert.True(Engine.RunUntil(() => Application.OpenedUrls.Count == 3, 200, realTime: true));
            Engine.SendPause(true);
            Engine.SendPause(false);
            // After the second page's link is opened and the app is left and resumed, this log
            // line appears and the last opened link is that page's app link.
            Assert.True(Engine.RunUntil(() => Engine.Log.Contains("ima facebook aplikaciju trebalo bi"), 200, realTime: true));
            Assert.Equal("fb://page/100000000000002", Application.OpenedUrls.Last());
        }
    }

    [Fact]
    public void APageChosenOfflineIsNotRewardedOnTheNextLeave()
    {
        using (Web offline = new Web(answers: false))
        {
            StagesParser.currentMoney = 100;
            Engine.Load(Scenes.Worlds);
            Engine.RunFrames(2);
            Tap("HolderButtonBack/CoinsBar");
            Tap("LikeBananaIsland_card");
            // With the Web helper not answering, the pending key is cleared and no link is opened,
            // so the next leave pays nothing and marks no page.
            Assert.True(Engine.RunUntil(() => !PlayerPrefs.HasKey("otisaoDaLajkuje"), 200, realTime: true));
            Engine.SendPause(true);
            Assert.Equal(100, StagesParser.currentMoney);
            Assert.Empty(Application.OpenedUrls);
            Assert.False(PlayerPrefs.HasKey("LikeBananaIsland"));
        }
    }

    [Fact]
    public void APageVisitPendingFromBeforeARestartIsPaidToItsPage()
    {
        // A pending visit and its page name saved before the restart are paid to that page on the
        // next leave and return: 50 plus 1000 gives 1050. LikeZenvirix is set, no bare Like key is
        // written, and that page's card is disabled.
        PlayerPrefs.SetInt("otisaoDaLajkuje", 1000);
        PlayerPrefs.SetString("stranica", "Zenvirix");
        Restart(coins: 50);
        Engine.Load(Scenes.Levels);

        Engine.SendPause(true);
        Engine.SendPause(false);
        Engine.RunSeconds(2);
        Assert.Equal(1050, StagesParser.currentMoney);
        Assert.Equal("1050", Text("TotalCoinsText_Main"));
        Assert.Equal(1, PlayerPrefs.GetInt("LikeZenvirix"));
        Assert.False(PlayerPrefs.HasKey("Like"));
        Assert.False(Scenes.Get("Shop/FreeCoinsCard/LikeZenvirix_card").GetComponent<Collider>().enabled);
    }

    /// <summary>The countdown from 19:59 takes off the time away past whole lives, over a second leave too.</summary>
    [Theory]
    [InlineData(5, 7, "^14:5[89]$", 45)]
    [InlineData(9, 10, "^FULL$", 45)]
    [InlineData(5, 8, "^19:5[89]$", 45, 15)]
    public void OldLifeManagerAddsALifeForEachTwentyMinutesAway(int lives, int expected, string timer, params int[] minutesAway)
    {
        // Attach adds the older LifeManager to a new object, and one frame lets it start before
        // the lives are set.
        LifeManager old = Engine.Attach<LifeManager>(new GameObject("OldLifeManager"));
        Engine.RunFrames(1);
        LifeManager.currentLives = lives;
        foreach (int away in minutesAway)
        {
            Engine.SendPause(true);
            DateTime then = DateTime.Now.AddMinutes(-away);
            // The leave time is written as a TimeSpan made of whole days of Ticks plus the time of
            // day. 45 minutes from 5 lives: two 20-minute lives give 7, and 5 minutes off 19:59
            // leaves 14:58 or 14:59. From 9 lives the count stops at 10 and shows FULL. With a
            // second leave, 5 plus 15 minutes completes an eighth life and the timer starts again
            // at 19:59.
            PlayerPrefs.SetString("pausedTime", new TimeSpan((int)(then.Ticks / TimeSpan.TicksPerDay), then.Hour, then.Minute, then.Second).ToString());
            Engine.SendPause(false);
            Engine.RunFrames(1);
        }
        Assert.Equal(expected, LifeManager.currentLives);
        Assert.Matches(timer, LifeManager.LivesTimer);
    }

    [Fact]
    public void EachSoundPlaysAndStopsItsOwnSource()
    {
        // Each Play_ method must start the static AudioSource field of the same name. GetMethod
        // returns null when no Stop_ method exists, and ?. then skips the call, so that source is
        // left playing.
        foreach (MethodInfo play in typeof(PlaySounds).GetMethods().Where(m => m.Name.StartsWith("Play_")))
        {
            string sound = play.Name.Substring(5);
            AudioSource source = (AudioSource)typeof(PlaySounds).GetField(sound).GetValue(null);
            play.Invoke(null, null);
            Assert.True(source.isPlaying, sound);
            typeof(PlaySounds).GetMethod("Stop_" + sound)?.Invoke(null, null);
        }
        Assert.True(PlaySounds.Button_GoBack.isPlaying);
        Assert.False(PlaySounds.BackgroundMusic_Menu.isPlaying);
        Assert.False(PlaySounds.Level_Failed_Popup.isPlaying);

        // With sound off, tapping the world button plays no click. With music off, starting a
        // level does not start the gameplay music.
        PlaySounds.soundOn = false;
        PlaySounds.musicOn = false;
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(2);
        PlaySounds.Button_LockedLevel_Click.Stop();
        Tap("1");
        Assert.False(PlaySounds.Button_LockedLevel_Click.isPlaying);
        StartLevel(0, 1);
        Assert.False(PlaySounds.BackgroundMusic_Gameplay.isPlaying);
    }
}
