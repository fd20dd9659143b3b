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

    protected static GameObject Find(string path) => GameObject.Find(path);
    protected static string Text(string path) => Find(path).GetComponent<TextMesh>().text;

    /// <summary>Taps a button by its box, as a finger would.</summary>
    protected static void Tap(string path) => Engine.Click(Find(path));
}
