/*
 * Loads the world-select scene on various saves and checks which worlds show as open or locked,
 * along with the star and coin texts. It also covers the new-world animation, swiping between
 * worlds, and the taps and back actions that leave the scene.
 */
using UnityEngine;
using Xunit;

public class WorldScreenTests : Play
{
    /// <summary>
    /// Worlds are root objects named by their index, so Open(0) looks under "0" for WorldBg1.
    /// </summary>
    const string Pictures = "/HolderWorld/BoardWorld/HolderWorldsPictures";

    static bool Open(int world) => Find(world + Pictures).transform.Find("WorldBg" + (world + 1)).gameObject.activeSelf;

    [Fact]
    public void FreshSaveShowsWorldOneOpenAndWorldTwoLockedWithItsStars()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunSeconds(1);

        Assert.True(Open(0));
        Assert.False(Open(1));
        Assert.True(Find("1" + Pictures + "/LockedWorld").activeSelf);
        Assert.Equal("20", Text("1" + Pictures + "/LockedWorld/RequiredStarsHolder/RequiredStarsText"));
        // Each world has 10 stages of up to 3 stars, giving 30, and the five worlds give 150 in
        // total.
        Assert.Equal("0/30", Text("0/HolderWorld/WorldStarsText"));
        Assert.Equal("0/150", Text("HolderTotalBar/TotalBar/TotalBarText"));
        Assert.Equal("20", Text("LifeManager/LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WorldsOpenByTheSumOfEarlierRequirements()
    {
        // World 0 has 27 stars and world 1 has 15, for a total of 42. That is enough for world 1's
        // 20 but not for world 2's 20 + 25 = 45, and world 3 needs 45 + 25 = 70.
        Restart(777, "3,3,3,3,3,3,3,3,3,0", "3,3,3,3,3,0,-1,-1,-1,-1");
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(3);

        Assert.True(Open(1));
        Assert.False(Open(2));
        Assert.Equal("45", Text("2" + Pictures + "/LockedWorld/RequiredStarsHolder/RequiredStarsText"));
        Assert.Equal("70", Text("3" + Pictures + "/LockedWorld/RequiredStarsHolder/RequiredStarsText"));
        // A locked world's star text and star sprite are drawn at half alpha.
        Assert.Equal(0.5f, Find("2/HolderWorld/WorldStarsText").GetComponent<TextMesh>().color.a);
        Assert.Equal(0.5f, Find("2/HolderWorld/WorldLevelStar").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal("15/30", Text("1/HolderWorld/WorldStarsText"));
        Assert.Equal("42/150", Text("HolderTotalBar/TotalBar/TotalBarText"));
        Assert.Equal("777", Text("TotalCoinsText_Main"));
        Assert.Equal(1, StagesParser.lastUnlockedWorldIndex);
    }

    [Fact]
    public void NewEmptyOpenWorldPlaysNewWorld()
    {
        // The 21 stars from world 0 open world 1, which has no Stars1 entry yet, so only world 1
        // plays NewWorld.
        Restart(0, "3,3,3,3,3,3,3,0,-1,-1");
        Engine.Load(Scenes.Worlds);

        Assert.True(Engine.RunUntil(() => Find("1/HolderWorld").GetComponent<Animation>().IsPlaying("NewWorld"), 20));
        Assert.False(Find("0/HolderWorld").GetComponent<Animation>().IsPlaying("NewWorld"));
    }

    [Fact]
    public void SwipeMovesTheWorldsAndIsIgnoredWhileLocked()
    {
        // Setting currSetIndex before the load decides which world the swipe starts on and
        // centers.
        StagesParser.currSetIndex = 1;
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(3);
        SwipeControl swipe = Find("WorldManager").GetComponent<SwipeControl>();
        Assert.Equal(1, swipe.currentValue);
        Assert.Equal(0f, Find("1").transform.position.x, 1);

        // lockControls is static, so it is cleared again before the drag that must move the
        // worlds.
        SwipeControl.lockControls = true;
        Engine.Click(new Vector3(1500, 500), new Vector3(500, 500));
        Assert.Equal(1, swipe.currentValue);

        SwipeControl.lockControls = false;
        // A 1000-pixel leftward drag moves two worlds, from 1 to 3. Once the swipe settles, world
        // 0 sits at −10.5, which is three steps of 3.5 to the left of center.
        Engine.Click(new Vector3(1500, 500), new Vector3(500, 500));
        Assert.Equal(3, swipe.currentValue);
        Engine.RunSeconds(2);
        Assert.Equal(3f, swipe.smoothValue, 2);
        Assert.Equal(-10.5f, Find("0").transform.position.x, 1);
        Assert.Equal(0f, Find("3").transform.position.x, 1);
    }

    [Fact]
    public void TapOpensAnOpenWorldOnly()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(3);

        // World 1 is locked on a fresh save, so the tap only plays the locked sound and the scene
        // stays.
        Tap("1");
        Engine.RunFrames(2);
        Assert.True(PlaySounds.Button_LockedLevel_Click.isPlaying);
        Assert.Equal(Scenes.Worlds, Application.loadedLevel);

        Tap("0");
        Engine.RunFrames(2);
        Assert.Equal(0, StagesParser.currSetIndex);
        Assert.Equal(Scenes.Levels, Application.loadedLevel);
    }

    [Fact]
    public void BackButtonAndEscapeGoToTheMainScreen()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(3);
        // Escape loads scene 1 with LifeManager detached from its parent.
        Engine.TapKey(KeyCode.Escape);
        Engine.RunFrames(1);
        Assert.Equal(1, Application.loadedLevel);
        Assert.True(Find("LifeManager").transform.parent == null);

        Engine.Load(Scenes.Worlds);
        Engine.RunFrames(3);
        Tap("HolderButtonBack");
        Engine.RunFrames(1);
        Assert.Equal(1, Application.loadedLevel);
        Assert.True(PlaySounds.Button_GoBack.isPlaying);
    }
}
