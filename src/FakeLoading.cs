/*
 * Keeps an overlay that survives scene loads and appears when the app goes to the background once
 * showFakeLoading is set. It hides itself after fakeLoadingRemovalTimer seconds and notifies
 * ZenvirixCMS when it is shown and when it is hidden. Invoke stops advancing when timeScale is 0,
 * so in that case the resume path counts down in real time with a coroutine instead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FakeLoading : MonoBehaviour {

    private static FakeLoading instance;
    public static int fakeLoadingRemovalTimer = 8;

    public static bool showFakeLoading;

    /// <summary>
    /// Found lazily in the loaded scenes; returns null if no FakeLoading exists.
    /// </summary>
    public static FakeLoading Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType(typeof(FakeLoading)) as FakeLoading;

            return instance;
        }
    }

    void OnEnable()
    {
        // Register OnLevelLoaded to be called after each scene load
        SceneManager.sceneLoaded += OnLevelLoaded;
    }

    void OnDisable()
    {
        // Unregister your level loaded method.
        SceneManager.sceneLoaded -= OnLevelLoaded;
    }

    private void OnLevelLoaded(Scene scene, LoadSceneMode mode) {
        // After each scene load, both overlay children are moved to one unit in front of the main
        // camera, because the new scene's camera may be elsewhere.
        if(transform.GetChild(0).GetChild(0).position.z != Camera.main.transform.position.z + 1)
        {

            Vector3 inFrontOfCamera = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z + 1);

            transform.GetChild(0).GetChild(1).position = inFrontOfCamera;
            transform.GetChild(0).GetChild(0).position = inFrontOfCamera;
        }

    }
	void Awake ()
	{
        DontDestroyOnLoad(this.gameObject);
	}
	
    private void DisableFakeLoadingPopup() {
        transform.GetChild(0).gameObject.SetActive(false);

        ZenvirixCMS.Instance.CMSLoadingHidden();
    }

    /// <summary>
    /// status is true when the app is being paused and false when it resumes.
    /// </summary>
    void OnApplicationPause(bool status) {
        if (status)
        {
            Debug.Log("POZVANA PAUZA UNITY");
            if (showFakeLoading)
            {

                CancelInvoke("DisableFakeLoadingPopup");

                Vector3 inFrontOfCamera = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z + 1);

                transform.GetChild(0).GetChild(1).position = inFrontOfCamera;
                transform.GetChild(0).GetChild(0).position = inFrontOfCamera;

                transform.GetChild(0).gameObject.SetActive(true);

                // Invoke runs on scaled time, so the hide is only scheduled here when timeScale is
                // 1.
                if (Time.timeScale == 1)
                {
                    Invoke("DisableFakeLoadingPopup", fakeLoadingRemovalTimer);
                }
                ZenvirixCMS.Instance.CMSLoadingStarted();

            }
        }
        else
        {
            // At timeScale 0 only the real-time coroutine can hide an overlay that is still
            // visible.
            if(FakeLoading.Instance.transform.GetChild(0).gameObject.activeSelf) {
            if(Time.timeScale == 0) {
                    // The timer restarts from the latest resume, as the Invoke does from the pause.
                    StopCoroutine("RemoveTimerWithZeroTimeScale");
                    StartCoroutine("RemoveTimerWithZeroTimeScale");
            }
            

                }
        }
    }

    /// <summary>
    /// If the app resumes at realtimeSinceStartup 100 with the timer at 8, the overlay is hidden at
    /// 108, unless something hid it first.
    /// </summary>
    IEnumerator RemoveTimerWithZeroTimeScale() {
        // Store the current real world time in a float variable   
        float seconds = Time.realtimeSinceStartup;
        // Real time at which the popup should be removed
        float desiredSeconds = seconds + fakeLoadingRemovalTimer;

        // Wait until the elapsed seconds have passed.   
        while(Time.realtimeSinceStartup < desiredSeconds) {
            yield return null;

        }
        if (transform.GetChild(0).gameObject.activeSelf) {
            DisableFakeLoadingPopup();
        }

    }
    /// <summary>
    /// Turns the feature on and removes any overlay currently visible, cancelling its pending hide.
    /// </summary>
    public void SetShowFakeLoading()
    {
        showFakeLoading = true;

        if(transform.GetChild(0).gameObject.activeSelf)
        {
            CancelInvoke("DisableFakeLoadingPopup");
            DisableFakeLoadingPopup();
        }
    }
}
