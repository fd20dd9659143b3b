/*
 * Gives every script one shared set of sound players: Awake fills static AudioSource fields from
 * the children named like them, and the static Play and Stop methods call those sources directly,
 * with no reference to the object needed. DontDestroyOnLoad keeps the children alive across scene
 * loads, so the fields stay usable after the first Awake. Awake has to run before any Play or Stop
 * call, because until then the fields are null and the call throws.
 */
using UnityEngine;

/// <summary>
/// Kept across scenes. Each sound is an AudioSource on the child named like its field; the
/// callers check soundOn and musicOn before they play.
/// </summary>
public class PlaySounds : MonoBehaviour
{
    /// <summary>
    /// Both flags start true and are not read in this class; Scenes.Boot puts them back to true
    /// along with the other statics.
    /// </summary>
    public static bool soundOn = true;
    public static bool musicOn = true;

    /// <summary>
    /// Static, so every script shares one source per sound; a second PlaySounds waking up would
    /// point them at its own children.
    /// </summary>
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
        // The object survives scene loads before the sources are looked up, so the fields stay
        // valid in later scenes.
        DontDestroyOnLoad(gameObject);
        // A missing child makes Find return null and this line throw, leaving this field and all
        // those after it unassigned.
        BackgroundMusic_Menu = transform.Find("BackgroundMusic_Menu").GetComponent<AudioSource>();
        BackgroundMusic_Gameplay = transform.Find("BackgroundMusic_Gameplay").GetComponent<AudioSource>();
        Level_Failed_Popup = transform.Find("Level_Failed_Popup").GetComponent<AudioSource>();
        Level_Completed_Popup = transform.Find("Level_Completed_Popup").GetComponent<AudioSource>();
        Button_GoBack = transform.Find("Button_GoBack").GetComponent<AudioSource>();
        Button_LockedLevel_Click = transform.Find("Button_LockedLevel_Click").GetComponent<AudioSource>();
        Button_NextLevel = transform.Find("Button_NextLevel").GetComponent<AudioSource>();
        Button_OpenLevel = transform.Find("Button_OpenLevel").GetComponent<AudioSource>();
        Button_Pause = transform.Find("Button_Pause").GetComponent<AudioSource>();
        Button_RestartLevel = transform.Find("Button_RestartLevel").GetComponent<AudioSource>();
        BuyLife = transform.Find("BuyLife").GetComponent<AudioSource>();
        CoinsSpent = transform.Find("CoinsSpent").GetComponent<AudioSource>();
        GetStar = transform.Find("GetStar").GetComponent<AudioSource>();
        GetStar2 = transform.Find("GetStar2").GetComponent<AudioSource>();
        GetStar3 = transform.Find("GetStar3").GetComponent<AudioSource>();
        NoMoreCoins = transform.Find("NoMoreCoins").GetComponent<AudioSource>();
        Run = transform.Find("Run").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Unlike the callers, this does not check musicOn.
    /// </summary>
    public static void Play_BackgroundMusic_Menu()
    {
        BackgroundMusic_Menu.Play();
    }

    public static void Stop_BackgroundMusic_Menu()
    {
        BackgroundMusic_Menu.Stop();
    }

    public static void Play_BackgroundMusic_Gameplay()
    {
        BackgroundMusic_Gameplay.Play();
    }

    public static void Stop_BackgroundMusic_Gameplay()
    {
        BackgroundMusic_Gameplay.Stop();
    }

    /// <summary>
    /// Level_Failed_Popup only has a Stop method in this class.
    /// </summary>
    public static void Stop_Level_Failed_Popup()
    {
        Level_Failed_Popup.Stop();
    }

    public static void Play_Level_Completed_Popup()
    {
        Level_Completed_Popup.Play();
    }

    public static void Play_Button_GoBack()
    {
        Button_GoBack.Play();
    }

    public static void Play_Button_LockedLevel_Click()
    {
        Button_LockedLevel_Click.Play();
    }

    public static void Play_Button_NextLevel()
    {
        Button_NextLevel.Play();
    }

    public static void Play_Button_OpenLevel()
    {
        Button_OpenLevel.Play();
    }

    public static void Play_Button_Pause()
    {
        Button_Pause.Play();
    }

    public static void Play_Button_RestartLevel()
    {
        Button_RestartLevel.Play();
    }

    public static void Play_BuyLife()
    {
        BuyLife.Play();
    }

    public static void Play_CoinsSpent()
    {
        CoinsSpent.Play();
    }

    public static void Play_GetStar()
    {
        // The three star sounds are separate sources, GetStar, GetStar2 and GetStar3, each with
        // its own method.
        GetStar.Play();
    }

    public static void Play_GetStar2()
    {
        GetStar2.Play();
    }

    public static void Play_GetStar3()
    {
        GetStar3.Play();
    }

    public static void Play_NoMoreCoins()
    {
        NoMoreCoins.Play();
    }

    /// <summary>
    /// Run has only a Play method in this class.
    /// </summary>
    public static void Play_Run()
    {
        Run.Play();
    }
}
