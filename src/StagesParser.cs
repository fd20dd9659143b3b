using UnityEngine;

/// <summary>
/// Worlds and their star requirements, read from Resources/Worlds.txt, and the saved progress, read
/// from PlayerPrefs: one key per world ("Stars" + index) holding the stars of each stage, -1 for a
/// locked stage. Loaded on first use.
/// </summary>
public class StagesParser
{
    public static int currSetIndex = 0;
    public static int currStageIndex = 0;
    public static int currentMoney;
    public static int totalSets;
    public static int currentStars;
    public static int totalStars;
    public static int lastUnlockedWorldIndex = 0;
    public static int starsGained;
    public static int animate;
    public static int numberGotKilled;
    public static bool nemojDaAnimirasZvezdice;
    public static bool isJustOpened;
    public static bool saving;
    public static bool NemaRequiredStars_VratiULevele;
    public static bool[] unlockedWorlds;
    public static int[] currWorldGridIndex;
    public static StageSet[] SetsInGame;

    static StagesParser()
    {
        Load();
    }

    /// <summary>
    /// Parses the worlds and the saved progress (again, after a restart).
    /// </summary>
    public static void Load()
    {
        string[] lines = Resources.Load<TextAsset>("Worlds").text.Split('\n');
        string[] worlds = new string[lines.Length];
        totalSets = 0;
        foreach (string line in lines)
        {
            string world = line.Trim();
            if (world.Length > 0 && !world.StartsWith("#"))
            {
                worlds[totalSets] = world;
                totalSets++;
            }
        }
        SetsInGame = new StageSet[totalSets];
        unlockedWorlds = new bool[totalSets];
        currWorldGridIndex = new int[totalSets];
        for (int i = 0; i < totalSets; i++)
        {
            string[] parts = worlds[i].Split(' ');
            SetsInGame[i] = new StageSet(int.Parse(parts[0]), int.Parse(parts[1]), PlayerPrefs.GetString("Stars" + i));
        }
        currentMoney = PlayerPrefs.GetInt("TotalMoney");
        CountStars();
        for (int i = 0; i < totalSets; i++)
        {
            unlockedWorlds[i] = StarsToOpen(i) <= currentStars;
            if (unlockedWorlds[i])
            {
                lastUnlockedWorldIndex = i;
            }
        }
    }

    /// <summary>
    /// Sums the collected and the possible stars over all worlds.
    /// </summary>
    public static void CountStars()
    {
        currentStars = 0;
        totalStars = 0;
        foreach (StageSet set in SetsInGame)
        {
            currentStars += set.CurrentStarsInStage;
            totalStars += set.TotalStarsInStage;
        }
    }

    /// <summary>
    /// Stars needed to open world index: the requirements of the worlds before it.
    /// </summary>
    public static int StarsToOpen(int index)
    {
        int stars = 0;
        for (int i = 0; i < index; i++)
        {
            stars += SetsInGame[i].StarRequirement;
        }
        return stars;
    }

    public static void Save()
    {
        for (int i = 0; i < totalSets; i++)
        {
            PlayerPrefs.SetString("Stars" + i, string.Join(",", SetsInGame[i].starsPerStage));
        }
        PlayerPrefs.SetInt("TotalMoney", currentMoney);
        PlayerPrefs.Save();
    }
}

/// <summary>
/// One world: the stars of each of its stages (-1 locked) and the stars it requires.
/// </summary>
public class StageSet
{
    public int[] starsPerStage;
    public int StarRequirement;

    public StageSet(int stages, int starRequirement, string saved)
    {
        StarRequirement = starRequirement;
        if (saved.Length > 0)
        {
            string[] stars = saved.Split(',');
            starsPerStage = new int[stars.Length];
            for (int i = 0; i < stars.Length; i++)
            {
                starsPerStage[i] = int.Parse(stars[i]);
            }
        }
        else
        {
            // Only the first stage of a world is open on a fresh save.
            starsPerStage = new int[stages];
            for (int i = 1; i < stages; i++)
            {
                starsPerStage[i] = -1;
            }
        }
    }

    public int CurrentStarsInStage
    {
        get
        {
            int stars = 0;
            foreach (int s in starsPerStage)
            {
                if (s > 0)
                {
                    stars += s;
                }
            }
            return stars;
        }
    }

    public int TotalStarsInStage
    {
        get { return starsPerStage.Length * 3; }
    }

    public int GetStarOnStage(int stage)
    {
        return starsPerStage[stage];
    }

    public bool IsLvlUnlocked(int stage)
    {
        return starsPerStage[stage] >= 0;
    }
}
