/*
 * Checks the level-select screen that is built from saved stars: open, closed and locked boards,
 * star and leaf markers, the world label and the total bar. It also covers taps, swipes, Escape,
 * the star animation and shine after coming back from a level, and the loading step into a stage.
 * Board builds the path of a board under Grid1 from its zero-based index and an optional child
 * path.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelScreenTests : Play
{
    static GameObject Board(int level, string part = "") => Scenes.Get("Grid1/" + level + "/HolderLevelBoard" + part);

    [Fact]
    public void ShowsTheBoardsOfTheCurrentWorld()
    {
        // The second saved string belongs to set 1, which currSetIndex selects. In it, 2 means two
        // stars, 0 means open with none, and -1 means locked. The total bar reads 2/30: that
        // world's two stars out of ten boards times three.
        Restart(0, "3,3,3,3,3,3,3,3,3,0", "2,0,-1,-1,-1,-1,-1,-1,-1,-1");
        StagesParser.currSetIndex = 1;
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);

        Assert.True(Board(0, "/LevelsOpen").activeSelf);
        Assert.False(Board(0, "/LevelClose").activeSelf);
        Assert.Equal("2", Board(1, "/LevelsOpen/LevelsNumberTextUp").GetComponent<TextMesh>().text);
        Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(s => Board(0, "/LevelsOpen/HolderStar" + s).activeSelf));
        Assert.Equal(new[] { false, false, false }, new[] { 1, 2, 3 }.Select(s => Board(1, "/LevelsOpen/HolderStar" + s).activeSelf));
        // An open board with no stars shows exactly one of its four leaf markers.
        Assert.Single(new[] { 1, 2, 3, 4 }, l => Board(1, "/LevelsOpen/Leaf" + l).activeSelf);
        Assert.True(Board(2, "/LevelClose").activeSelf);
        Assert.False(Board(9, "/LevelsOpen").activeSelf);
        Assert.True(Scenes.Get("World/WorldNumber2").activeSelf);
        Assert.False(Scenes.Get("World/WorldNumber1").activeSelf);
        Assert.Equal("2/30", Text("HolderTotalBar/TotalBar/TotalBarText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TapOnAnOpenLevelLoadsIt()
    {
        Restart(0, "3,0,-1,-1,-1,-1,-1,-1,-1,-1");
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);

        Tap("Grid1/1");
        // The tap plays the open sound at once. Four frames later scene 2, the loading scene, is
        // up and currStageIndex holds the tapped board's index.
        Assert.True(PlaySounds.Button_OpenLevel.isPlaying);
        Engine.RunFrames(4);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(1, StagesParser.currStageIndex);
    }

    [Fact]
    public void TapOnALockedLevelDoesNotLoad()
    {
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);

        // Board 3 is locked with the default save, so the click only plays the locked sound and
        // the scene stays on Levels.
        Engine.Click(Find("Grid1/3"));
        Assert.True(PlaySounds.Button_LockedLevel_Click.isPlaying);
        Engine.RunFrames(4);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
    }

    [Fact]
    public void WithNoLivesTheNoMoreLivesPopupOpensAndTheAdIsDropped()
    {
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        // With no lives left, the tap opens the no-more-lives popup instead of loading. It clears
        // showLevels and plays the departing animation on the level ad.
        LifeManager_new.lifeLeft = 0;

        Tap("Grid1/0");
        Engine.RunFrames(4);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
        Assert.True(Scenes.Get("LifeManager/LifeMenagerAnimationHolder/HolderNoMoreLives").activeSelf);
        Assert.False(FacebookNativeAd.showLevels);
        Assert.Equal("NativeAdsDeparting", Scenes.Get("Canvas/Levels/NativeAdHolder/AnimationHolder").GetComponent<Animator>().playing);
    }

    [Fact]
    public void ASwipeMovesTheBoardsByThePageSpacing()
    {
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        // The drag goes from x 1500 to x 500. After two seconds of settling, Grid1's x is -21.6,
        // which is -1.08 times 20, checked to one decimal place.
        Engine.Click(new Vector3(1500, 500), new Vector3(500, 500));
        Engine.RunSeconds(2);
        Assert.Equal(-1.08f * 20, Find("Grid1").transform.position.x, 1);
    }

    [Fact]
    public void EscapeReturnsToTheWorlds()
    {
        Engine.Load(Scenes.Levels);
        Engine.RunFrames(2);
        Engine.TapKey(KeyCode.Escape);
        Engine.RunFrames(1);
        Assert.Equal(Scenes.Worlds, Application.loadedLevel);
    }

    [Theory]
    [InlineData(false, new[] { false, true, true })]
    [InlineData(true, new[] { false, false, false })]
    public void NewStarsAnimateOnceComingBackFromALevel(bool suppressed, bool[] animated)
    {
        // With one star saved and starsGained at 3 on stage 0, only stars 2 and 3 are new and
        // animate. With nemojDaAnimirasZvezdice set, none animate. Either way animate is reset to
        // -1 and the flag is cleared, so the animation plays once.
        PlayerPrefs.SetInt("currStars", 1);
        PlayerPrefs.SetInt("setIndex", 0);
        StagesParser.animate = 1;
        StagesParser.starsGained = 3;
        StagesParser.currStageIndex = 0;
        StagesParser.nemojDaAnimirasZvezdice = suppressed;
        Engine.Load(Scenes.Levels);

        Assert.Equal(animated, new[] { 1, 2, 3 }.Select(s => Board(0, "/LevelsOpen/HolderStar" + s).GetComponent<Animation>().IsPlaying("Star" + s + "Animation")));
        Assert.Equal(-1, StagesParser.animate);
        Assert.False(StagesParser.nemojDaAnimirasZvezdice);
    }

    [Fact]
    public void OnlyTheStarsOfTheLastWinAnimateAfterItsMenu()
    {
        // Taps a menu button and waits, within a RunUntil limit of 100, for the Levels scene. It
        // then returns whether the shine of each star on a board is rendered; the third star uses
        // its own Shine3 object.
        bool[] ShinesAfterMenu(string menu, int board)
        {
            Tap(menu);
            Assert.True(Engine.RunUntil(() => Application.loadedLevel == Scenes.Levels, 100));
            return new[] { 1, 2, 3 }.Select(s => Board(board, "/LevelsOpen/HolderStar" + s + "/HolderShine/" + (s == 3 ? "Shine3" : "Shine")).GetComponent<Renderer>().enabled).ToArray();
        }
        // Board 2 already holds one star, and Win(0) earns no more, so nothing shines after its
        // win menu. On stage 4 a failed run comes first. The later win with 65 coins then lights
        // stars 1 and 2 over the saved 0.
        Restart(0, "3,2,1,0,0,-1,-1,-1,-1,-1");
        StartLevel(0, 1);
        Win(85);
        StartLevel(0, 2);
        Win(0);
        Assert.Equal(new[] { false, false, false }, ShinesAfterMenu("HoleButtonsMenu_Win", 2));

        StartLevel(0, 4);
        Find("_GameManager").SendMessage("showFailedScreen");
        ShinesAfterMenu("HoleButtonsMenu_Failed", 4);
        StartLevel(0, 4);
        Win(65);
        Assert.Equal(new[] { true, true, false }, ShinesAfterMenu("HoleButtonsMenu_Win", 4));
    }

    [Fact]
    public void LoadingStopsTheMusicAndLoadsTheStageAfterASecond()
    {
        StagesParser.currSetIndex = 1;
        StagesParser.currStageIndex = 2;
        PlaySounds.Play_BackgroundMusic_Menu();
        PlaySounds.Play_BackgroundMusic_Gameplay();
        // Loading scene 2 stops both music tracks at once. About a second later it loads the
        // chosen stage's scene, which is 17 for set 1, stage 2.
        Engine.Load(2);

        Assert.False(PlaySounds.BackgroundMusic_Menu.isPlaying);
        Assert.False(PlaySounds.BackgroundMusic_Gameplay.isPlaying);
        Engine.RunSeconds(0.9f);
        Assert.Equal(2, Application.loadedLevel);
        Engine.RunSeconds(0.2f);
        Assert.Equal(17, Application.loadedLevel);
    }
}
