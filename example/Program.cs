// The start: boots the game on the engine stand-in and plays a short session from the world screen:
// world 1, level 1, the loading scene, GO, the run to the finish, the stars, then Next.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

PlayerPrefs.FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
Scenes.Boot(freshSave: args.Contains("--fresh"));

Engine.Load(Scenes.Worlds);
Engine.RunSeconds(1);
Show("World screen");

Engine.Click(GameObject.Find("0"));
Engine.RunSeconds(1);
Show("Level screen, world " + (StagesParser.currSetIndex + 1));

Engine.Click(GameObject.Find("Grid1/0"));
Engine.RunUntil(() => Application.loadedLevel == 2);
Show("Loading");
Engine.RunUntil(() => Application.loadedLevel >= Scenes.FirstLevel);
Show("Level " + (StagesParser.currStageIndex + 1));

Engine.Click(GameObject.Find("GO screen"));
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
Console.WriteLine("Saved stars, world 1: " + string.Join(" ", StagesParser.SetsInGame[0].starsPerStage));

Engine.Click(GameObject.Find("HoleButtonsNext_Win"));
Engine.RunUntil(() => Application.loadedLevel == 2);
Engine.RunUntil(() => Application.loadedLevel >= Scenes.FirstLevel);
Show("Level " + (StagesParser.currStageIndex + 1));

static void Show(string title)
{
    Console.WriteLine("== " + title + " (scene " + Application.loadedLevel + " " + Application.loadedLevelName + ")");
    Console.WriteLine(Scenes.Describe());
}
