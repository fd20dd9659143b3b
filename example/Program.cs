// The start: boots the game on the engine stand-in, loads the world screen and prints what it shows.
using System;
using System.IO;
using UnityEngine;

PlayerPrefs.FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
Scenes.Boot(freshSave: args.Length > 0 && args[0] == "--fresh");
Engine.Load(Scenes.Worlds);
Engine.RunSeconds(1);
Console.WriteLine("== World screen");
Console.WriteLine(Scenes.Describe());
