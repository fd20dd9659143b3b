using UnityEngine;

/// <summary>
/// A trigger on the tutorial level. When the monkey reaches it, time stops and its tutorial screen
/// is shown in front of the camera; the double-jump screen also allows the second jump from now on.
/// </summary>
public class TutorialEvents : MonoBehaviour
{
    public static bool postavljenCollider = false;

    public GameObject tutorialScreen;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag != "Monkey")
            return;

        Time.timeScale = 0f;
        Manage.pauseEnabled = false;
        tutorialScreen.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, tutorialScreen.transform.position.z);
        tutorialScreen.SetActive(true);

        if (tutorialScreen.name == "Tutorial2_Screen")
        {
            col.GetComponent<MonkeyController2D>().DupliSkok = true;
            PlayerPrefs.SetInt("OdgledaoTutorial", 1);
            PlayerPrefs.Save();
        }

        tutorialScreen.GetComponent<Collider>().enabled = true;
        postavljenCollider = true;
        gameObject.SetActive(false);
    }
}
