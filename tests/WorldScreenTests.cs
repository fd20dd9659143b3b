using UnityEngine;
using Xunit;

public class WorldScreenTests : Play
{
    [Fact]
    public void FreshSaveShowsWorldOneOpenAndWorldTwoLockedWithItsStars()
    {
        Engine.Load(Scenes.Worlds);
        Engine.RunSeconds(1);

        Assert.True(Find("0/HolderWorld/BoardWorld/HolderWorldsPictures/WorldBg1").activeSelf);
        Assert.False(Find("1/HolderWorld/BoardWorld/HolderWorldsPictures/LockedWorld").transform.parent.Find("WorldBg2").gameObject.activeSelf);
        Assert.Equal("20", Text("1/HolderWorld/BoardWorld/HolderWorldsPictures/LockedWorld/RequiredStarsHolder/RequiredStarsText"));
        Assert.Equal("0/30", Text("0/HolderWorld/WorldStarsText"));
        Assert.Equal("0/150", Text("HolderTotalBar/TotalBar/TotalBarText"));
        Assert.Equal("20", Text("LifeManager/LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1"));
        Assert.Empty(Engine.Errors);
    }
}
