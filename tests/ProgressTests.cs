/*
 * Plays stages through the shared helpers and checks how StagesParser scores, saves and reloads
 * star counts, and how it opens a world once the star requirement is met. Each test starts from a
 * fresh save or from one written by Restart.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : Play
{
    [Fact]
    public void FreshSaveOpensTheFirstStageOfEachWorldOnly()
    {
        Assert.Equal(5, StagesParser.totalSets);
        foreach (StageSet set in StagesParser.SetsInGame)
            Assert.Equal(new[] { 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 }, set.starsPerStage);
        Assert.Equal(new[] { 20, 25, 25, 25, 0 }, System.Array.ConvertAll(StagesParser.SetsInGame, s => s.StarRequirement));
        Assert.Equal(0, StagesParser.currentMoney);
    }

    [Fact]
    public void WonStageIsSavedAndSurvivesARestart()
    {
        StartLevel(0, 0);
        Win(70);

        Assert.Equal(2, StagesParser.starsGained);
        Assert.Equal(1, StagesParser.animate);
        // Restart with no world strings writes no Stars keys, so the won stage is what loads:
        // stage 0 keeps 2 stars and stage 1 is open with 0. Only the coins are overwritten.
        Restart(coins: 500);
        Assert.Equal(new[] { 2, 0, -1 }, StagesParser.SetsInGame[0].starsPerStage[..3]);
        Assert.Equal(2, StagesParser.currentStars);
        Assert.Equal(500, StagesParser.currentMoney);
    }

    [Fact]
    public void ReplayWithFewerStarsKeepsTheBetterCount()
    {
        Restart(0, "3,1,0,-1,-1,-1,-1,-1,-1,-1");
        StartLevel(0, 0);
        Win(10);

        Assert.Equal(3, StagesParser.SetsInGame[0].starsPerStage[0]);
        Assert.Equal(3, PlayerPrefs.GetInt("currStars"));
        Assert.Equal(0, StagesParser.animate);
    }

    [Fact]
    public void ReachingTheRequirementOpensTheNextWorld()
    {
        Restart(0, "3,3,3,3,3,3,0,0,-1,-1");
        StartLevel(0, 7);
        Win(90);

        // The save holds six stages of 3 stars, which is 18. Winning stage 7 adds 3 to make 21,
        // which reaches the 20 needed to open world 1.
        Assert.Equal(21, StagesParser.currentStars);
        Assert.True(StagesParser.unlockedWorlds[1]);
        Assert.True(StagesParser.isJustOpened);
        Assert.Equal(1, StagesParser.lastUnlockedWorldIndex);
        Assert.True(Scenes.Get("_GameManager/WORLD UNLOCKED TURBO HOLDER").activeSelf);
        Assert.True(Scenes.Get("_GameManager/WORLD UNLOCKED TURBO HOLDER/WORLD UNLOCKED HOLDER/Number Holder/WorldNumber2").activeSelf);
    }

    [Fact]
    public void LastStageWithoutEnoughStarsSendsBackToTheLevels()
    {
        Restart(0, "1,1,1,1,1,1,1,1,1,0");
        StartLevel(0, 9);
        // Nine stars plus this stage's stay under 20, so world 1 remains shut and Next leads back
        // to the world screen.
        Win(0);

        Assert.False(StagesParser.unlockedWorlds[1]);
        Assert.True(StagesParser.NemaRequiredStars_VratiULevele);
        Tap("HoleButtonsNext_Win");
        Engine.RunSeconds(1);
        Assert.Equal(Scenes.Worlds, Application.loadedLevel);
        Assert.Equal(0, StagesParser.currSetIndex);
    }
}
