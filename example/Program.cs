// The start: boots the game on the engine stand-in and plays a short session from the world screen:
// world 1, level 1, the loading scene, GO, the run to the finish, the stars, then Next. Then it
// restarts the game on the save that the session left and shows the stars kept.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The save sits beside the running program, so a later run without --fresh reads back the progress
// that this session writes.
PlayerPrefs.FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
// A fresh save is used when asked for, and also on a first run, when no save file exists yet.
bool fresh = args.Contains("--fresh") || !File.Exists(PlayerPrefs.FilePath);
Scenes.Boot(freshSave: fresh);
Console.WriteLine(fresh ? "== A fresh save" : "== The save that the last run left (--fresh starts anew)");

Engine.Load(Scenes.Worlds);
Engine.RunSeconds(1);
Show("World screen");

// The world buttons are named by their index, so "0" is the first world.
Engine.Click(GameObject.Find("0"));
Engine.RunSeconds(1);
Show("Level screen, world " + (StagesParser.currSetIndex + 1));

Engine.Click(GameObject.Find("Grid1/0"));
// The tap leads first to the loading scene, index 2, and then to a level scene, index FirstLevel
// or above, so the two waits check for them in that order.
Engine.RunUntil(() => Application.loadedLevel == 2);
Show("Loading");
Engine.RunUntil(() => Application.loadedLevel >= Scenes.FirstLevel);
Show("Level " + (StagesParser.currStageIndex + 1));

Engine.Click(GameObject.Find("GO screen"));
// Each engine step taps any tutorial screen whose collider is on, then checks the win board's Next
// button, whose collider the level builder turns off; 5000 is the limit handed to RunUntil.
Engine.RunUntil(() =>
{
    GameObject tutorial = UnityEngine.Object.FindObjectsOfType<Collider>()
        .Select(c => c.gameObject).FirstOrDefault(g => g.name.StartsWith("Tutorial") && g.GetComponent<Collider>().enabled);
    if (tutorial)
    {
        Console.WriteLine("(tutorial screen " + tutorial.name + ", tapped)");
        Engine.Click(tutorial);
    }
    return Scenes.Get("_GameManager/_GUI/HolderCompleted_Win/BoardCompleted/HoleButtonsNext_Win").GetComponent<Collider>().enabled;
}, 5000);
Show("Level completed: " + GameObject.Find("_GameManager").GetComponent<Manage>().starsGained + " stars");
Console.WriteLine("Saved stars of world 1: " + string.Join(" ", StagesParser.SetsInGame[0].starsPerStage) + " (-1 locked)");

Engine.Click(GameObject.Find("HoleButtonsNext_Win"));
Engine.RunUntil(() => Application.loadedLevel == 2);
Engine.RunUntil(() => Application.loadedLevel >= Scenes.FirstLevel);
Show("Level " + (StagesParser.currStageIndex + 1));
Engine.SendQuit();

Console.WriteLine("== Restart on the saved progress");
// Boot puts the static state back as it was at the first start and reloads the stars from the save
// written above.
Scenes.Boot(freshSave: false);
Engine.Load(Scenes.Worlds);
Engine.RunSeconds(1);
Engine.Click(GameObject.Find("0"));
Engine.RunSeconds(1);
Show("Level screen, world 1");

static void Show(string title)
{
    Console.WriteLine("== " + title + " (scene " + Application.loadedLevel + " " + Application.loadedLevelName + ")");
    Console.WriteLine(Scenes.Describe());
    // Only the level screen prints the board line: a board is locked when its LevelsOpen is
    // inactive, otherwise its active HolderStar children are counted, as in 3:2* for board 3 with
    // two stars.
    if (Application.loadedLevel == Scenes.Levels)
        Console.WriteLine("Boards: " + string.Join(" ", Enumerable.Range(0, 10).Select(i =>
        {
            Transform open = Scenes.Get("Grid1/" + i + "/HolderLevelBoard/LevelsOpen").transform;
            return (i + 1) + ":" + (open.gameObject.activeSelf ? Enumerable.Range(1, 3).Count(s => open.Find("HolderStar" + s).gameObject.activeSelf) + "*" : "locked");
        })));
}
