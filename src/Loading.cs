/*
 * Stops any menu or gameplay background music and moves the LifeManager object. It then frees
 * memory, waits one second and loads the scene for the current set and stage asynchronously.
 */
using UnityEngine;
using System.Collections;
using System;

public class Loading : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GameObject.Find("LifeManager").transform.position = new Vector3(50, 50, 0);
        if (PlaySounds.BackgroundMusic_Menu.isPlaying)
        {
            PlaySounds.Stop_BackgroundMusic_Menu();
        }
        if (PlaySounds.BackgroundMusic_Gameplay.isPlaying)
        {
            PlaySounds.Stop_BackgroundMusic_Gameplay();
        }
        StartCoroutine(LoadNextLevel());
	}

    private IEnumerator LoadNextLevel()
    {
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(1);
        // The scene index is set times ten plus stage plus five, so set 1, stage 2 loads scene 17.
        Application.LoadLevelAsync(StagesParser.currSetIndex * 10 + StagesParser.currStageIndex + 5);
    }
}
