using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Keeps the lives count and the refill countdown text across scenes. One life comes back every
/// requiredMinutes (20), up to 10.
/// </summary>
public class LifeManager : MonoBehaviour {

    public static string LivesTimer="FULL";
    public static int currentLives;
    private int seconds = 59;
    private int requiredMinutes = 20;
    private string pattern = "mm:ss";
    private string startTimer;
    private DateTime dateTime;
    private DateTime dateTimePauziran;
    private DateTime dateTimeReturn;
    private int minutes;
    private TimeSpan interval;
    TimeSpan t1;
    TimeSpan t2;
    int pauziraneSekunde;
    void Awake()
    {
        // Clears the stored pause time at startup, so a resume without a pause in this session
        // adds no lives.
        PlayerPrefs.DeleteKey("pausedTime");
        // The countdown starts at 19:59, which means a full 20 minutes are counted down per life.
        minutes = requiredMinutes - 1;
        DontDestroyOnLoad(gameObject);
        if (PlayerPrefs.HasKey("min"))
            PlayerPrefs.DeleteKey("min");
        if (PlayerPrefs.HasKey("sec"))
            PlayerPrefs.DeleteKey("sec");
    }
    
    void Start () {
        Debug.Log("sta prvo");
        startTimer = String.Format("{0:00}:{1:00}", minutes,seconds);
    }

    //! Pada u sekundine

    IEnumerator decreaseSecond()
    {
        while(currentLives<10)
        {
            // zapamti (update) vreme pre minusa
            startTimer= String.Format("{0:00}:{1:00}", minutes, seconds);
            LivesTimer = startTimer;
            yield return new WaitForSeconds(1.0f);
            //oduzmi seconds
            seconds--;
            // With 9 lives, the minute rolls over at 00:01 instead of 00:00, so the timer never
            // shows 00:00 for the last life.
            if (seconds < 0 || ((minutes == 0) && seconds == 1 && currentLives==9)) // Ako je currentLives 9 i pojede mu se 10 onda je tajmer=00
            {
                //u ovom branchu si presao u sekundu (minut-1,seconds=59)
                minutes--;
                seconds = 59;
            }
            if (minutes < 0)
            {
                minutes = requiredMinutes - 1;
                currentLives++;
            }
        }
        // Only reached once currentLives is 10 or more. It is also reached immediately if the
        // coroutine starts at 10.
        LivesTimer = "FULL";
    }

    //! Pauza u Epohu i nazad

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            Debug.Log("Focus true");
            dateTimePauziran = DateTime.Now;
            DateTime.TryParseExact(LivesTimer, pattern, null, System.Globalization.DateTimeStyles.None, out dateTime);
        }
        else
        {
            Debug.Log("Focus false");
        }
    }

    void OnApplicationPause(bool hasPaused)
    {
        if(hasPaused==true )
        {
            //Stopa vreme
            StopCoroutine("decreaseSecond");
            Debug.Log("Ispauzirao se");
            {

                //ZAPAMTI VREME PRE PAUZE
                dateTimePauziran = DateTime.Now;
                // The TimeSpan counts whole days since year 1, so a pause that crosses the end of
                // a month or a year still gives the time away.
                t1 = new TimeSpan((int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay), DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                Debug.Log("pauzirano u: " + t1.ToString());
                pauziraneSekunde = DateTime.Now.Second;
                PlayerPrefs.SetString("pausedTime", t1.ToString());
                PlayerPrefs.Save();
            }
        }
        else
        {
            t2 = new TimeSpan((int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay), DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            if (PlayerPrefs.HasKey("pausedTime"))
            {

                TimeSpan.TryParse(PlayerPrefs.GetString("pausedTime"), out t1);
                Debug.Log("Vraceno u: " + t2.ToString());
                t2 = t2.Subtract(t1);
                Debug.Log("Razlika: " + t2.ToString());
                // Each whole 20 minutes away adds one life. For example, 47 minutes away adds 2
                // and the result is clamped to 0..10.
                int minut = (int)t2.TotalMinutes;
                int sec = t2.Seconds;
                Debug.Log("minutes: " + minut + ", seconds: " + sec);
                int koliki_je_brojac = minut / requiredMinutes; //koliko srca je + 
                currentLives += koliki_je_brojac;
                // minut now holds the minutes away past the whole cycles; 47 minutes away
                // leaves 7, taken off the countdown below.
                minut = minut % requiredMinutes;

                if (seconds - sec >= 0)
                    seconds = seconds - sec;
                else
                {
                    seconds = 60 - (sec - seconds);
                    if (minutes == 0)
                    {
                        minutes = requiredMinutes - 1;
                        currentLives++;
                    }
                    else
                        minutes--;
                    Debug.Log("asd: " + minutes);
                }

                if (minutes - minut >= 0)
                    minutes = minutes - minut;
                else
                {
                    // The countdown ran out while away: one more life, and the rest of the
                    // minutes come off a fresh cycle.
                    minutes = minutes - minut + requiredMinutes;
                    currentLives++;
                }
                currentLives = Mathf.Clamp(currentLives, 0, 10);

            }
            else
                t2 = t1;

            // With all lives restored the countdown is not restarted and the timer shows FULL.
            if (currentLives == 10) // ovo je u slucaju da su se svi zivoti obnovili
                LivesTimer = "FULL";
            else
            {

                StartCoroutine("decreaseSecond");
            }
        }

    }

    void OnApplicationQuit()
    {

    }
}
