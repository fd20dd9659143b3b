using UnityEngine;

/// <summary>
/// Sits on _GameManager beside Manage and saves the result of a won stage.
/// </summary>
public class SetRandomStarsManager : MonoBehaviour
{
    /// <summary>
    /// Keeps the better star count of the stage, opens the next stage and, when the stars reach
    /// the requirement, the next world; records what the level screen animates, saves, then sets
    /// StagesParser.saving.
    /// </summary>
    public void GoBack()
    {
        Manage manage = GetComponent<Manage>();
        int set = StagesParser.currSetIndex;
        int stage = StagesParser.currStageIndex;
        int[] stars = StagesParser.SetsInGame[set].starsPerStage;
        int before = Mathf.Clamp(stars[stage], 0, 3);

        PlayerPrefs.SetInt("currStars", before);
        PlayerPrefs.SetInt("setIndex", set);
        if (manage.starsGained > before)
        {
            stars[stage] = manage.starsGained;
            StagesParser.starsGained = manage.starsGained;
            StagesParser.animate = 1;
            // A flag left by an earlier failed run must not swallow these new stars.
            StagesParser.nemojDaAnimirasZvezdice = false;
        }
        else
        {
            stars[stage] = before;
            // No better result: nothing is left to animate from an earlier win.
            StagesParser.animate = 0;
        }

        if (stage + 1 < stars.Length && stars[stage + 1] < 0)
        {
            stars[stage + 1] = 0;
        }

        StagesParser.CountStars();
        int next = set + 1;
        bool nextOpen = next < StagesParser.totalSets && StagesParser.unlockedWorlds[next];
        if (next < StagesParser.totalSets && !nextOpen && StagesParser.currentStars >= StagesParser.StarsToOpen(next))
        {
            nextOpen = true;
            StagesParser.unlockedWorlds[next] = true;
            StagesParser.lastUnlockedWorldIndex = next;
            StagesParser.isJustOpened = true;
            manage.UnlockWorld(next + 1);
        }
        StagesParser.NemaRequiredStars_VratiULevele = stage == stars.Length - 1 && !nextOpen;

        StagesParser.Save();
        StagesParser.saving = true;
    }
}
