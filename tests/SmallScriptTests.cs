/*
 * Runs small scripts one at a time on bare objects and checks their effect frame by frame: the FPS
 * readout, the Q-key fade, the swipe carousel, a follower, a growing upward force and the
 * background swap.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SmallScriptTests : Play
{
    [Theory]
    [InlineData(0.02f, "50.00 FPS", 0f, 1f)]
    [InlineData(0.05f, "20.00 FPS", 1f, 0.92f)]
    [InlineData(0.1f, "10.00 FPS", 1f, 0f)]
    public void FpsReadoutShowsTheRateOfEachHalfSecond(float step, string text, float red, float green)
    {
        // Engine.Step is the time per frame. Running 0.6 s covers one full half-second window, so
        // the readout is 1/step; for example, a 0.05 s step gives 20.00 FPS. The finally block
        // restores the 0.02 s step.
        Engine.Step = step;
        try
        {
            GUIText gui = Engine.Attach<HUDFPS>(new GameObject("FPS")).GetComponent<GUIText>();
            Engine.RunSeconds(0.6f);
            Assert.Equal(54, gui.fontSize);
            Assert.Equal(text, gui.text);
            Assert.Equal(red, gui.material.color.r);
            Assert.Equal(green, gui.material.color.g);
        }
        finally
        {
            Engine.Step = 0.02f;
        }
    }

    [Fact]
    public void FpsReadoutAfterAPauseIsANumber()
    {
        GUIText gui = Engine.Attach<HUDFPS>(new GameObject("FPS")).GetComponent<GUIText>();
        // Five frames at a frozen time scale must not leave a non-numeric value in the next
        // readout.
        Time.timeScale = 0;
        Engine.RunFrames(5);
        Time.timeScale = 1;
        Engine.RunSeconds(0.6f);
        Assert.Matches(@"^\d+\.\d\d FPS$", gui.text);
    }

    [Fact]
    public void ReleasingQFadesTheTextOver200Frames()
    {
        GameObject text = new GameObject("Text");
        text.AddComponent<TextMesh>();
        Engine.Attach<FadeText>(text);
        Engine.RunFrames(1);
        Engine.PressKey(KeyCode.Q);
        Engine.Frame();
        Engine.ReleaseKey(KeyCode.Q);
        Engine.Frame();
        // The fade takes 200 frames, so after 100 frames alpha is near 0.5 and after 200 it is
        // near 0.
        Engine.RunFrames(100);
        Assert.InRange(text.GetComponent<Renderer>().material.color.a, 0.45f, 0.55f);
        Engine.RunFrames(100);
        Assert.InRange(text.GetComponent<Renderer>().material.color.a, 0f, 0.01f);
    }

    [Fact]
    public void CarouselSpacesTheObjectsAndSwipesThem()
    {
        Transform[] objs = Enumerable.Range(0, 4).Select(i => new GameObject("Obj" + i).transform).ToArray();
        objs[2].GetComponent<Renderer>().material.color = new Color(1, 0, 0);
        Example3DObj carousel = Engine.Attach<Example3DObj>(new GameObject("Carousel"), c => c.obj = objs);
        carousel.setObjs(objs);
        // setObjs gives the red object alpha 0.2 and keeps its RGB. The colors are compared as
        // strings so that tiny float differences are rounded away.
        Assert.Equal(new Color(1, 0, 0, 0.2f).ToString(), objs[2].GetComponent<Renderer>().material.color.ToString());
        Engine.RunFrames(2);

        // The objects sit one unit apart on x, and the current one, index 0, is raised by 0.5.
        Assert.Equal(new[] { 0f, 1f, 2f, 3f }, objs.Select(o => o.position.x));
        Assert.Equal(new[] { 0.5f, 0f, 0f, 0f }, objs.Select(o => o.position.y));

        // A 500-pixel drag to the left advances the carousel by one: every object shifts one unit
        // left and object 1 is raised.
        Engine.Click(new Vector3(1500, 500), new Vector3(1000, 500));
        Engine.RunSeconds(2);
        Assert.Equal(1, carousel.swipeCtrl.currentValue);
        Assert.Equal(new[] { -1f, 0f, 1f, 2f }, objs.Select(o => (float)System.Math.Round(o.position.x, 2)));
        Assert.Equal(0.5f, objs[1].position.y, 2);
    }

    [Fact]
    public void FollowerKeepsItsOwnDepth()
    {
        GameObject target = new GameObject("Target");
        GameObject follower = new GameObject("Shield");
        follower.transform.position = new Vector3(0, 0, -2);
        Engine.Attach<FreezeRotation>(follower, f => f.tr = target.transform);
        target.transform.position = new Vector3(3, 4, 9);
        Engine.RunFrames(2);
        Assert.Equal(new Vector3(3, 4, -2), follower.transform.position);
    }

    [Fact]
    public void UpwardForceGrowsEachPhysicsStep()
    {
        GameObject body = new GameObject("Body");
        Rigidbody2D rb = body.AddComponent<Rigidbody2D>();
        Engine.Attach<UbrzanjeTest>(body);
        float[] speeds = new float[4];
        for (int i = 0; i < speeds.Length; i++)
        {
            Engine.Frame();
            speeds[i] = rb.velocity.y;
        }
        // The first step gives (100 − 9.81) × 0.02 ≈ 1.80, the upward push less gravity over one
        // 0.02 s step. The second difference of the speeds, 0.1 = 5 × 0.02, shows the push growing
        // by 5 each step.
        Assert.Equal((100 - 9.81f) * 0.02f, speeds[0], 3);
        Assert.Equal(5 * 0.02f, (speeds[3] - speeds[2]) - (speeds[2] - speeds[1]), 3);
        Assert.True(body.transform.position.y > 0);
    }

    [Fact]
    public void ChangeBgdTakesTheMaterialOfTempBgd()
    {
        Material temp = Find("TempBgd").GetComponent<Renderer>().material;
        GameObject holder = new GameObject("Holder");
        Engine.Attach<ChangeWorldBgd>(holder);
        holder.SendMessage("ChangeBgd");
        // Assert.Same requires the very Material instance of TempBgd, not just an equal copy.
        Assert.Same(temp, Camera.main.transform.Find("Background").GetComponent<Renderer>().material);
    }
}
