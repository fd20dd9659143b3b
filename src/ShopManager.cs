using UnityEngine;
using System.Collections;

/// <summary>
/// The shop kept across scenes, with two cards as children: "ShopCard" and "FreeCoinsCard". The
/// free-coins card shows the coins in TextFreeCoinsUp1 and has a like button per page
/// ("Like" + page + "_card"); each card has a close button ("Close" + card name).
/// </summary>
public class ShopManager : MonoBehaviour
{
    public static bool otvorenShop = false;
    public static bool shopExists = false;

    private static ShopManager instance;
    private static readonly string[] stranice = { "BananaIsland", "Zenvirix" };

    private GameObject shopCard;
    private GameObject freeCoinsCard;
    private string clickedItem = string.Empty;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        shopCard = transform.Find("ShopCard").gameObject;
        freeCoinsCard = transform.Find("FreeCoinsCard").gameObject;
        shopCard.SetActive(false);
        freeCoinsCard.SetActive(false);
        foreach (string stranica in stranice)
        {
            if (PlayerPrefs.HasKey("Like" + stranica))
            {
                DisableCard(stranica);
            }
        }
    }

    /// <summary>
    /// Puts the shop before the menus' boards, scaled to the camera's size.
    /// </summary>
    public static void RescaleShop()
    {
        instance.transform.position = Camera.main.transform.position - Vector3.forward * 2f;
        instance.transform.localScale = Vector3.one * (Camera.main.orthographicSize / 5f);
    }

    public static IEnumerator OpenShopCard()
    {
        return instance.ShowCard(instance.shopCard);
    }

    public static IEnumerator OpenFreeCoinsCard()
    {
        return instance.ShowCard(instance.freeCoinsCard);
    }

    public static void shopPreparation_Paused()
    {
        Prepare();
    }

    public static void freeCoinsPreparation_Paused()
    {
        Prepare();
    }

    static void Prepare()
    {
        otvorenShop = true;
        RescaleShop();
        instance.freeCoinsCard.transform.Find("TextFreeCoinsUp1").GetComponent<TextMesh>().text = StagesParser.currentMoney.ToString();
    }

    IEnumerator ShowCard(GameObject card)
    {
        Prepare();
        card.SetActive(true);
        Animation animation = card.GetComponent<Animation>();
        animation.Play("CardUlaz");
        while (animation.isPlaying)
        {
            yield return null;
        }
    }

    /// <summary>
    /// While time is stopped the cards come in with real-time animation.
    /// </summary>
    void ShopCardPaused()
    {
        shopCard.SetActive(true);
        StartCoroutine(shopCard.GetComponent<Animation>().Play("CardUlaz", false, done => { }));
    }

    void FreeCoinsCardPaused()
    {
        freeCoinsCard.SetActive(true);
        StartCoroutine(freeCoinsCard.GetComponent<Animation>().Play("CardUlaz", false, done => { }));
    }

    /// <summary>
    /// The page's like button can no longer be pressed and shows as disabled.
    /// </summary>
    void DisableCard(string stranica)
    {
        Transform button = freeCoinsCard.transform.Find("Like" + stranica + "_card");
        button.GetComponent<Collider>().enabled = false;
        button.Find("Disabled").GetComponent<Renderer>().enabled = true;
    }

    void Update()
    {
        if (!otvorenShop)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            StartCoroutine(CloseCards());
        }

        string item = Manage.RaycastFunction(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            clickedItem = item;
        }
        else if (Input.GetMouseButtonUp(0) && item == clickedItem)
        {
            foreach (string stranica in stranice)
            {
                if (item == "Like" + stranica + "_card")
                {
                    if (PlaySounds.soundOn)
                    {
                        PlaySounds.Play_Button_OpenLevel();
                    }
                    LifeManager_new.stranica = stranica;
                    LifeManager_new.lokacijaProvere = "Shop";
                    GameObject.Find("LifeManager").SendMessage("OpenPage");
                }
            }
            if (item == "Close" + shopCard.name || item == "Close" + freeCoinsCard.name)
            {
                StartCoroutine(CloseCards());
            }
        }
    }

    /// <summary>
    /// The cards go away at the end of the frame, so the tap or Escape that closes them does not
    /// reach what lies under them.
    /// </summary>
    IEnumerator CloseCards()
    {
        if (PlaySounds.soundOn)
        {
            PlaySounds.Play_Button_GoBack();
        }
        yield return new WaitForEndOfFrame();
        otvorenShop = false;
        shopCard.SetActive(false);
        freeCoinsCard.SetActive(false);
    }
}
