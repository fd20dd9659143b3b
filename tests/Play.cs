// Shared start for the tests: a fresh game on the engine stand-in, one test at a time.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    protected Play()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
        Engine.Quiet = true;
        Scenes.Boot(freshSave: true);
    }

    /// <summary>Writes a save (stars per stage of each world, coins) and restarts the game on it.</summary>
    protected static void Restart(int coins = 0, params string[] worlds)
    {
        for (int i = 0; i < worlds.Length; i++) PlayerPrefs.SetString("Stars" + i, worlds[i]);
        PlayerPrefs.SetInt("TotalMoney", coins);
        PlayerPrefs.Save();
        Scenes.Boot(freshSave: false);
    }

    protected static GameObject Find(string path) => GameObject.Find(path);
    protected static string Text(string path) => Find(path).GetComponent<TextMesh>().text;

    /// <summary>Taps a button by its box, as a finger would.</summary>
    protected static void Tap(string path) => Engine.Click(Find(path));

    /// <summary>Loads a level (set, stage) and taps GO.</summary>
    protected static Manage StartLevel(int set, int stage)
    {
        StagesParser.currSetIndex = set;
        StagesParser.currStageIndex = stage;
        Engine.Load(Scenes.FirstLevel + set * 10 + stage);
        Engine.RunFrames(2);
        Tap("GO screen");
        return Find("_GameManager").GetComponent<Manage>();
    }

    /// <summary>Ends the running level at the finish with this many coins and waits for the save.</summary>
    protected static void Win(int coins)
    {
        Find("Monkey").GetComponent<MonkeyController2D>().state = MonkeyController2D.State.stopped;
        Manage.coinsCollected = coins;
        Find("_GameManager").SendMessage("ShowWinScreen");
        Assert.True(Engine.RunUntil(() => Scenes.Get("_GameManager/_GUI/HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win").GetComponent<Collider>().enabled));
    }
}
