using UnityEngine;
using System.Reflection;

/// <summary>
/// Kept across scenes. Each sound is an AudioSource on the child named like its field; the
/// callers check soundOn and musicOn before they play.
/// </summary>
public class PlaySounds : MonoBehaviour
{
    public static bool soundOn = true;
    public static bool musicOn = true;

    public static AudioSource BackgroundMusic_Menu;
    public static AudioSource BackgroundMusic_Gameplay;
    public static AudioSource Level_Failed_Popup;
    public static AudioSource Level_Completed_Popup;
    public static AudioSource Button_GoBack;
    public static AudioSource Button_LockedLevel_Click;
    public static AudioSource Button_NextLevel;
    public static AudioSource Button_OpenLevel;
    public static AudioSource Button_Pause;
    public static AudioSource Button_RestartLevel;
    public static AudioSource BuyLife;
    public static AudioSource CoinsSpent;
    public static AudioSource GetStar;
    public static AudioSource GetStar2;
    public static AudioSource GetStar3;
    public static AudioSource NoMoreCoins;
    public static AudioSource Run;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        foreach (FieldInfo field in typeof(PlaySounds).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.FieldType == typeof(AudioSource))
                field.SetValue(null, transform.Find(field.Name).GetComponent<AudioSource>());
        }
    }

    public static void Play_BackgroundMusic_Menu() { BackgroundMusic_Menu.Play(); }
    public static void Stop_BackgroundMusic_Menu() { BackgroundMusic_Menu.Stop(); }
    public static void Play_BackgroundMusic_Gameplay() { BackgroundMusic_Gameplay.Play(); }
    public static void Stop_BackgroundMusic_Gameplay() { BackgroundMusic_Gameplay.Stop(); }
    public static void Stop_Level_Failed_Popup() { Level_Failed_Popup.Stop(); }
    public static void Play_Level_Completed_Popup() { Level_Completed_Popup.Play(); }
    public static void Play_Button_GoBack() { Button_GoBack.Play(); }
    public static void Play_Button_LockedLevel_Click() { Button_LockedLevel_Click.Play(); }
    public static void Play_Button_NextLevel() { Button_NextLevel.Play(); }
    public static void Play_Button_OpenLevel() { Button_OpenLevel.Play(); }
    public static void Play_Button_Pause() { Button_Pause.Play(); }
    public static void Play_Button_RestartLevel() { Button_RestartLevel.Play(); }
    public static void Play_BuyLife() { BuyLife.Play(); }
    public static void Play_CoinsSpent() { CoinsSpent.Play(); }
    public static void Play_GetStar() { GetStar.Play(); }
    public static void Play_GetStar2() { GetStar2.Play(); }
    public static void Play_GetStar3() { GetStar3.Play(); }
    public static void Play_NoMoreCoins() { NoMoreCoins.Play(); }
    public static void Play_Run() { Run.Play(); }
}
