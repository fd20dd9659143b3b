/*
 * Plays levels through the shared helpers and checks gameplay and the level-end screens: the
 * start, single and double jumps, coins and power-ups, hazards and lianas, pausing, lives spent on
 * menu and restart, stars from coins, the win, rate and like popups, and the tutorial. Monkey and
 * Gui look their objects up again on every call because scenes are reloaded within a test. Called
 * searches the recorded Android calls for a method name with exactly these arguments in this
 * order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
    static MonkeyController2D Monkey => Find("Monkey").GetComponent<MonkeyController2D>();
    static GameObject Gui(string path) => Scenes.Get("_GameManager/_GUI/" + path);
    static bool Called(string method, params object[] args) => AndroidJavaObject.Calls.Any(c => c.method == method && c.args.SequenceEqual(args));

    [Fact]
    public void GoStartsTheMonkeyAndReportsTheLevel()
    {
        Manage manage = StartLevel(1, 4);

        Assert.False(manage.goScreen.activeSelf);
        Assert.False(manage.goScreen2.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(MonkeyController2D.State.running, Monkey.state);
        Assert.Equal(1.25f, Monkey.runAnimationSpeed);
        // The reported number matches set times ten plus stage plus one: 1*10 + 4 + 1 = 15. Stage
        // 7 of set 0 is reported as 8 further down.
        Assert.True(Called("PokrenutNivo", "15"));
        Assert.True(Manage.pauseEnabled);
        Assert.True(Monkey.DupliSkok);
        float x = Monkey.transform.position.x;
        Engine.RunSeconds(0.5f);
        // A running start carries the monkey more than four units to the right in half a second of
        // game time.
        Assert.True(Monkey.transform.position.x > x + 4);
    }

    [Fact]
    public void SpaceAlsoStartsAndTheFirstLevelHasNoSecondJumpBeforeTheTutorial()
    {
        StagesParser.currSetIndex = 0;
        StagesParser.currStageIndex = 0;
        // Stage 0 of set 0 is loaded straight from the first-level scene. Space starts the run
        // just as the Go screen does.
        Engine.Load(Scenes.FirstLevel);
        Engine.TapKey(KeyCode.Space);
        Assert.Equal(MonkeyController2D.State.running, Monkey.state);
        Assert.False(Find("_GameManager").GetComponent<Manage>().goScreen.activeSelf);

        StartLevel(0, 0);
        // On stage 0 the monkey has no second jump until the tutorial grants it, as the tutorial
        // test shows.
        Assert.False(Monkey.DupliSkok);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void SecondJumpOnlyWithDupliSkok(bool dupliSkok, bool secondJump)
    {
        StartLevel(0, 1);
        Monkey.DupliSkok = dupliSkok;
        // The first Space gives an upward speed above 10. Five frames later a second Space brings
        // the speed back near that value only when DupliSkok is set; otherwise the speed keeps
        // falling. After three seconds the monkey is back on the ground at y 0.
        Engine.TapKey(KeyCode.Space);
        float rising = Monkey.GetComponent<Rigidbody2D>().velocity.y;
        Assert.True(rising > 10);
        Engine.RunFrames(5);
        Engine.TapKey(KeyCode.Space);
        Assert.Equal(secondJump, Monkey.GetComponent<Rigidbody2D>().velocity.y > rising - 0.5f);
        Engine.RunSeconds(3);
        Assert.Equal(0f, Monkey.transform.position.y, 1);
    }

    [Fact]
    public void CoinsAreHiddenAndCountedTwiceWithDoubleCoins()
    {
        StartLevel(0, 1);
        Engine.RunSeconds(0.5f);
        int before = Manage.coinsCollected;
        Assert.True(before > 5);
        // The GUI coin label and StagesParser.currentMoney both follow coinsCollected.
        Assert.Equal(before.ToString(), Gui("CoinsGamePlayText").GetComponent<TextMesh>().text);
        Assert.Equal(before, StagesParser.currentMoney);

        // The power-up is placed one unit ahead. Once PowerUp_doubleCoins is on, every coin counts
        // twice, so the gain over the next half second is even.
        Scenes.Thing("DoubleCoins", "DoubleCoins", Monkey.transform.position.x + 1, 0);
        Assert.True(Engine.RunUntil(() => Find("_GameManager").GetComponent<Manage>().PowerUp_doubleCoins, 50));
        before = Manage.coinsCollected;
        Engine.RunSeconds(0.5f);
        Assert.True(Manage.coinsCollected > before + 10);
        Assert.Equal(0, (Manage.coinsCollected - before) % 2);
        // Every coin collider still present lies ahead of a point one unit behind the monkey, so
        // coins already passed are gone.
        Assert.All(Object.FindObjectsOfType<Collider2D>().Where(c => c.tag == "Novcic"), c => Assert.True(c.transform.position.x > Monkey.transform.position.x - 1));
    }

    [Fact]
    public void MagnetTakesAndCountsCoinsThatEnterIt()
    {
        StartLevel(0, 1);
        GameObject magnet = Scenes.Thing("Magnet", "Magnet", 5.25f, 0);
        GameObject high = Scenes.Thing("Novcic", "Novcic", 30, 3);
        Engine.RunSeconds(3);
        Assert.False(magnet.activeSelf);
        Assert.False(high.activeSelf);
        // The taken count comes from the colliders still tagged Novcic, so a coin counts once its
        // collider is gone. The coin placed at height 3 is reached through the magnet and is among
        // them.
        int taken = 91 - Object.FindObjectsOfType<Collider2D>().Count(c => c.tag == "Novcic");
        Assert.True(taken > 50);
        Assert.Equal(taken, Manage.coinsCollected);
        Assert.Equal(taken, StagesParser.currentMoney);
        Assert.Equal(taken.ToString(), Gui("CoinsGamePlayText").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void ShieldTakesAHazardAndAHazardWithoutItFails()
    {
        StartLevel(0, 1);
        Scenes.Thing("ShieldPowerUp", "ShieldPowerUp", 1, 0);
        Scenes.Thing("Enemy", "Enemy", 3, 0);
        Engine.RunSeconds(0.5f);
        Manage manage = Find("_GameManager").GetComponent<Manage>();
        // The shield is spent on the first enemy: the flag is off, the Shield child is hidden and
        // the monkey keeps running.
        Assert.False(manage.PowerUp_shield);
        Assert.False(Find("Monkey").transform.Find("Shield").gameObject.activeSelf);
        Assert.Equal(MonkeyController2D.State.running, Monkey.state);

        // A second enemy meets no shield. It stops the monkey, opens the failed screen, takes a
        // life from 20 to 19 and requests the LevelFailed ad.
        Scenes.Thing("Enemy", "Enemy", Monkey.transform.position.x + 1, 0);
        Engine.RunSeconds(0.3f);
        Assert.Equal(MonkeyController2D.State.stopped, Monkey.state);
        Assert.True(Gui("HolderFailed").activeSelf);
        Assert.Equal(19, LifeManager_new.lifeLeft);
        Assert.True(FacebookNativeAd.showFailed);
        Assert.Contains("POZVAN LOAD AD ZA: LevelFailed", Engine.Log);
    }

    [Fact]
    public void LianaHoldsTheMonkeyUntilItsAnimationLetsGo()
    {
        StartLevel(0, 1);
        GameObject liana = Scenes.Thing("Liana", "Lijana", 2, 0);
        // Engine.Attach adds the animation event component, which receives the OtkaciMajmuna
        // message sent below.
        Engine.Attach<LianaAnimationEvent>(liana);
        Engine.RunSeconds(1);
        // The liana holds the monkey at its own x of 2 until OtkaciMajmuna lets go. Half a second
        // later the monkey has run past x 4.
        Assert.True(Monkey.lijana);
        Assert.Equal(2f, Monkey.transform.position.x, 1);

        liana.SendMessage("OtkaciMajmuna");
        Engine.RunSeconds(0.5f);
        Assert.False(Monkey.lijana);
        Assert.True(Monkey.transform.position.x > 4);
    }

    [Fact]
    public void PauseStopsTimeAndTheLivesClockRunsInRealTime()
    {
        StartLevel(0, 1);
        LifeManager_new.lifeLeft = 19;
        Engine.RunFrames(3);
        // The tap lands on the pause button and is not taken as a jump. Time stops, the pause
        // screen opens and showPause is set.
        Tap("Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Monkey.GetComponent<Rigidbody2D>().velocity.y < 1); // the tap was the button's, not a jump
        Assert.True(Gui("HolderPauseScreen").activeSelf);
        Assert.True(FacebookNativeAd.showPause);
        float x = Monkey.transform.position.x;

        // startCount is set to 1 so the next tick of the lives clock gives a life. The clock runs
        // in real time while game time is frozen, and the monkey does not move.
        LifeManager_new.startCount = 1;
        Assert.True(Engine.RunUntil(() => LifeManager_new.lifeLeft == 20, 300, realTime: true));
        Assert.Equal(x, Monkey.transform.position.x);

        // A second tap resumes time and clears showPause. The pause screen is gone a second later,
        // after its closing.
        Tap("Pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(FacebookNativeAd.showPause);
        Engine.RunSeconds(1);
        Assert.False(Gui("HolderPauseScreen").activeSelf);

        // Escape pauses as well, and the pause screen's play button resumes.
        Engine.TapKey(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Tap("HoleButtonsPlay_Pause");
        Assert.Equal(1f, Time.timeScale);

        // Leaving the app pauses the game and opens the pause screen.
        Engine.SendPause(true);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Gui("HolderPauseScreen").activeSelf);
    }

    [Fact]
    public void PauseTapDoesNothingWhilePausingIsOff()
    {
        StagesParser.currStageIndex = 1;
        // The stage scene is loaded directly, with no Go, so pausing is still off and the pause
        // tap opens nothing.
        Engine.Load(Scenes.FirstLevel + 1);
        Tap("Pause");
        Assert.False(Gui("HolderPauseScreen").activeSelf);

        StartLevel(0, 1);
        // On the failed screen the pause tap is ignored too, and Time.timeScale keeps whatever
        // value it had.
        Find("_GameManager").SendMessage("showFailedScreen");
        float timeScale = Time.timeScale;
        Tap("Pause");
        Assert.False(Gui("HolderPauseScreen").activeSelf);
        Assert.Equal(timeScale, Time.timeScale);
    }

    [Fact]
    public void PauseMenuAndRestartCostALife()
    {
        StartLevel(0, 3);
        Tap("Pause");
        // The menu button on the pause screen goes to Levels, costs one life (20 to 19) and sets
        // time back to 1.
        Tap("HoleButtonsMenu_Pause");
        Engine.RunFrames(2);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
        Assert.Equal(19, LifeManager_new.lifeLeft);
        Assert.Equal(1f, Time.timeScale);

        StartLevel(0, 3);
        Tap("Pause");
        // Restart from pause costs another life, down to 18, and goes through loading scene 2.
        Tap("HoleButtonsRestart_Pause");
        Engine.RunFrames(2);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(18, LifeManager_new.lifeLeft);

        StartLevel(0, 3);
        // With one life left, restart spends it, stays on the stage scene (FirstLevel plus stage
        // 3) and opens the no-more-lives popup.
        LifeManager_new.lifeLeft = 1;
        Tap("Pause");
        Tap("HoleButtonsRestart_Pause");
        Engine.RunFrames(2);
        Assert.Equal(Scenes.FirstLevel + 3, Application.loadedLevel);
        Assert.Equal(0, LifeManager_new.lifeLeft);
        Assert.True(Scenes.Get("LifeManager/LifeMenagerAnimationHolder/HolderNoMoreLives").activeSelf);
    }

    [Fact]
    public void FailedMenuAsksForTheInterstitialAndRestartNeedsALife()
    {
        StartLevel(0, 2);
        Find("_GameManager").SendMessage("showFailedScreen");
        // The failed screen's menu button goes to Levels, asks for interstitial 4 and sets
        // nemojDaAnimirasZvezdice, so the level screen does not animate stars.
        Tap("HoleButtonsMenu_Failed");
        Engine.RunSeconds(1);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
        Assert.Contains("[cms] ShowInterstitial 4", Engine.Log);
        Assert.True(StagesParser.nemojDaAnimirasZvezdice);

        StartLevel(0, 2);
        Find("_GameManager").SendMessage("showFailedScreen");
        Tap("HoleButtonsRestart_Failed");
        Engine.RunSeconds(1);
        Assert.Equal(2, Application.loadedLevel);

        StartLevel(0, 2);
        LifeManager_new.lifeLeft = 1;
        // Showing the failed screen is what costs the life, here from 1 to 0. The restart then
        // stays on the stage, opens the no-more-lives popup and clears showFailed.
        Find("_GameManager").SendMessage("showFailedScreen");
        Assert.Equal(0, LifeManager_new.lifeLeft);
        Tap("HoleButtonsRestart_Failed");
        Engine.RunSeconds(1);
        Assert.Equal(Scenes.FirstLevel + 2, Application.loadedLevel);
        Assert.True(Scenes.Get("LifeManager/LifeMenagerAnimationHolder/HolderNoMoreLives").activeSelf);
        Assert.False(FacebookNativeAd.showFailed);
    }

    [Theory]
    [InlineData(64, 1)]
    [InlineData(65, 2)]
    [InlineData(85, 3)]
    public void StarsFollowTheCoins(int coins, int stars)
    {
        StartLevel(0, 2);
        Win(coins);
        Manage manage = Find("_GameManager").GetComponent<Manage>();
        Assert.Equal(stars, manage.starsGained);
        Assert.Equal(new[] { true, stars > 1, stars > 2 }, new[] { 1, 2, 3 }.Select(s => Gui("HolderCompleted_Win/BoardCompleted/HolderStar" + s).activeSelf));
    }

    [Fact]
    public void WinShowsTheStageAndCoinsReportsAndThenEnablesTheButtons()
    {
        // With the saved value already at 20, above this level's number 15, no
        // PoslednjiOdigranNivo call is made for 15.
        PlayerPrefs.SetInt("PoslednjiOdigranNivo", 20);
        StartLevel(1, 4);
        Monkey.state = MonkeyController2D.State.stopped;
        Manage.coinsCollected = 70;
        Find("_GameManager").SendMessage("ShowWinScreen");

        // The label shows the one-based stage number, 5 for index 4.
        Assert.Equal("5", Gui("HolderCompleted_Win/BoardCompleted/Level Completed Text/NumberText").GetComponent<TextMesh>().text);
        Assert.Equal("70", Text("CompletedCoinsTextUp"));
        // The Next button's collider starts disabled and becomes enabled later, with its sprite
        // turned white. 70 coins save two stars for the stage.
        Assert.False(Gui("HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win").GetComponent<Collider>().enabled);
        Assert.True(Engine.RunUntil(() => Gui("HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win").GetComponent<Collider>().enabled));
        Assert.Equal(Color.white, Gui("HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win/Next_Win").GetComponent<SpriteRenderer>().color);
        Assert.Equal(2, StagesParser.SetsInGame[1].starsPerStage[4]);
        Assert.True(Called("PredjenNivoINovcici", "15", "70"));
        Assert.False(Called("PoslednjiOdigranNivo", "15"));
        // The rate popup stays hidden after this win; it shows after stage index 7, as the next
        // test checks.
        Assert.False(Scenes.Get("_GameManager/_GUI/RateHolder").activeSelf);
    }

    [Fact]
    public void AfterStageEightTheLikePopupShowsWhileAPageIsNotLiked()
    {
        // Winning stage index 7 reports level 8 and opens the rate holder with its like panel.
        StartLevel(0, 7);
        Win(0);
        Assert.True(Called("PoslednjiOdigranNivo", "8"));
        Assert.True(Gui("RateHolder").activeSelf);
        Assert.True(Gui("RateHolder/RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike").activeSelf);

        // Once both like keys are set, the same win leaves the popup hidden.
        PlayerPrefs.SetInt("LikeBananaIsland", 1);
        PlayerPrefs.SetInt("LikeZenvirix", 1);
        StartLevel(0, 7);
        Win(0);
        Assert.False(Gui("RateHolder").activeSelf);
    }

    [Theory]
    [InlineData(0, 3, false, Scenes.FirstLevel + 4)]
    [InlineData(4, 9, false, 55)]
    [InlineData(0, 9, true, Scenes.Worlds)]
    public void NextGoesOn(int set, int stage, bool justOpened, int scene)
    {
        StartLevel(set, stage);
        Win(0);
        StagesParser.isJustOpened = justOpened;
        StagesParser.lastUnlockedWorldIndex = 1;
        Tap("HoleButtonsNext_Win");
        Engine.RunSeconds(2);
        Assert.Equal(scene, Application.loadedLevel);
        Assert.Contains("[cms] ShowInterstitial 8", Engine.Log);
        if (scene == Scenes.Worlds && justOpened)
            Assert.Equal(1, StagesParser.currSetIndex);
    }

    [Theory]
    [InlineData("HoleButtonsRestart_Win", false, Scenes.FirstLevel + 2)]
    [InlineData("HoleButtonsMenu_Win", false, Scenes.Levels)]
    [InlineData("HoleButtonsMenu_Win", true, Scenes.Worlds)]
    public void RestartAndMenuAfterAWin(string button, bool justOpened, int scene)
    {
        StartLevel(0, 2);
        Win(0);
        StagesParser.isJustOpened = justOpened;
        Tap(button);
        Engine.RunSeconds(1);
        Assert.Equal(scene, Application.loadedLevel);
    }

    [Fact]
    public void LikeButtonsOpenThePageAndExitCloses()
    {
        StartLevel(0, 7);
        Win(0);
        // The like button records the page and the check location, and sets otisaoDaLajkuje to
        // 1000, which a later leave of the app pays out. Its collider is disabled so it cannot be
        // tapped again.
        Tap("LikeZenvirix_button");
        Assert.Equal("Zenvirix", LifeManager_new.stranica);
        Assert.Equal("Level", LifeManager_new.lokacijaProvere);
        Assert.Equal(1000, PlayerPrefs.GetInt("otisaoDaLajkuje"));
        Assert.False(Gui("RateHolder/RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/FacebookLike/LikeZenvirix_button").GetComponent<Collider>().enabled);

        Tap("FacebookLikeExit");
        Engine.RunSeconds(1);
        Assert.False(Gui("RateHolder").activeSelf);
    }

    static string RateText(string path) => Gui("RateHolder/RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/RateThisApp/" + path).GetComponent<TextMesh>().text;

    [Fact]
    public void RateYesAsksAgainThenShowsRetryOffline()
    {
        // With the Web helper set not to answer, the first YES only switches the labels to Rate
        // and Cancel and reports the first click. The second YES ends in Retry with the
        // no-connection text, and AlreadyRated stays unset.
        using (Web offline = new Web(answers: false))
        {
            StartLevel(0, 2);
            Gui("RateHolder").SetActive(true);
            Tap("RateButtonYES");
            Assert.Equal("Rate", RateText("RateButtonYES/RateYESText"));
            Assert.Equal("Cancel", RateText("RateButtonNO/RateNOText"));
            Assert.True(Called("RejtovanaAplikacija", "Kliknuto prvi put na YES"));

            Tap("RateButtonYES");
            Assert.True(Engine.RunUntil(() => RateText("RateButtonYES/RateYESText") == "Retry", 500, realTime: true));
            Assert.Equal("No Internet\nConnection!", RateText("RateText2"));
            Assert.False(PlayerPrefs.HasKey("AlreadyRated"));

            // NO after YES reports that order and closes the popup after its one-second closing.
            Tap("RateButtonNO");
            Assert.True(Called("RejtovanaAplikacija", "Kliknuto prvo na YES, pa na NO"));
            Engine.RunSeconds(1);
            Assert.False(Gui("RateHolder").activeSelf);
        }
    }

    [Fact]
    public void RateYesOnlineOpensTheStorePage()
    {
        // With the Web helper answering, two YES taps save AlreadyRated, open a Play Store details
        // page and report both YES clicks.
        using (Web web = new Web())
        {
            StartLevel(0, 2);
            Gui("RateHolder").SetActive(true);
            Tap("RateButtonYES");
            Tap("RateButtonYES");
            Assert.True(Engine.RunUntil(() => PlayerPrefs.HasKey("AlreadyRated"), 500, realTime: true));
            Assert.Contains(Application.OpenedUrls, u => u.StartsWith("https://play.google.com/store/apps/details"));
            Assert.True(Called("RejtovanaAplikacija", "Kliknuto oba puta na YES"));
        }
    }

    [Fact]
    public void EscapeClosesRateAndNoVideoLetsWatchYesClose()
    {
        StartLevel(0, 2);
        // pauseEnabled is switched off so that Escape reaches the rate popup instead of the pause
        // screen. Escape there counts as an immediate NO.
        Manage.pauseEnabled = false;
        Gui("RateHolder").SetActive(true);
        Engine.TapKey(KeyCode.Escape);
        Assert.True(Called("RejtovanaAplikacija", "Kliknuto odmah na NO"));
        Engine.RunSeconds(1);
        Assert.False(Gui("RateHolder").activeSelf);

        Gui("RateHolder").SetActive(true);
        // While the clip panel is active, Watch YES does not close the popup. skloniRate shows the
        // not-available text, and after that Watch YES closes it.
        Gui("RateHolder/RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip").SetActive(true);
        Tap("WatchButtonYES");
        Engine.RunSeconds(1);
        Assert.True(Gui("RateHolder").activeSelf);
        Find("_GameManager").SendMessage("skloniRate");
        Assert.True(Gui("RateHolder/RateAnimationHolder/HolderNoMoreLives/HolderTable/Table/AdColonyClip/Text_NotAvailable").activeSelf);
        Tap("WatchButtonYES");
        Engine.RunSeconds(1);
        Assert.False(Gui("RateHolder").activeSelf);
    }

    [Fact]
    public void TutorialStopsTimeUntilItsScreenIsTapped()
    {
        StartLevel(0, 0);
        // Stage 0's tutorial stops time within RunUntil's limit of 500 and turns pausing off.
        Assert.True(Engine.RunUntil(() => Time.timeScale == 0, 500));
        Assert.True(Gui("Tutorial1_Screen").activeSelf);
        Assert.False(Manage.pauseEnabled);

        // The tutorial screen ignores taps until postavljenCollider is true. The accepted tap
        // closes it, resumes time and turns pausing back on.
        TutorialEvents.postavljenCollider = false;
        Tap("Tutorial1_Screen");
        Assert.True(Gui("Tutorial1_Screen").activeSelf);
        TutorialEvents.postavljenCollider = true;
        Tap("Tutorial1_Screen");
        Assert.False(Gui("Tutorial1_Screen").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Manage.pauseEnabled);

        // The second tutorial screen follows. By then DupliSkok has been granted and
        // OdgledaoTutorial has been saved.
        Assert.True(Engine.RunUntil(() => Time.timeScale == 0, 500));
        Assert.True(Gui("Tutorial2_Screen").activeSelf);
        Assert.True(Monkey.DupliSkok);
        Assert.True(PlayerPrefs.HasKey("OdgledaoTutorial"));
    }
}
