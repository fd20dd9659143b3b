/*
 * Tracks a lives count that refills by one every trajanjeZivota seconds, stores it in PlayerPrefs,
 * and draws it on text meshes. It also sells lives for coins, runs the no-more-lives popup, routes
 * coin-bar taps to the shop or free-coins cards, and pays a coin reward after a Facebook page
 * visit. Awake loads the LIVES key, applies a pending TakeLife and starts LifeCountDown while
 * lives are below startLives. LifeCountDown catches up on time passed using two saved timestamps:
 * the full-lives deadline that ReduceLife and AddLife move, and the "M" pause/quit moment saved
 * with the remaining count. After that it ticks once a second, and Update starts a new countdown
 * whenever running is false and lives are missing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

/// <summary>
/// Lives, timer and page-visit state sit in static fields, so they are reachable through the class
/// name and outlive this instance. The instance holds the text meshes, popups and coroutines.
/// </summary>
public class LifeManager_new : MonoBehaviour {
	// Development
	public static int lifeLeft = 20;		// Current lives on start
	public static int startLives = 20;		// Maximum lives (+shopLives)
	public static int lifePrice = 300;		// Price (coins) of each life

	/// <summary>
	/// Also the amount the stored full-lives deadline moves per life, and the unit of the
	/// notification delay.
	/// </summary>
	public static int trajanjeZivota = 600;		// Time needed for next live (seconds)
	/// <summary>
	/// Seconds left before the next life. It is saved as "count" on pause and quit so LifeCountDown
	/// can resume from it.
	/// </summary>
	public static float startCount = trajanjeZivota;		// Odbrojavanje od onog mesta gde je stao
	/// <summary>
	/// True while the small buy-a-life panel is open. Any release off ButtonPlus2, or Escape,
	/// closes it.
	/// </summary>
	public static bool shopOpened = false;

	// Private
	private TextMesh zivotiText;
	private TextMesh zivotiText2;
	private TextMesh vremeText;
	/// <summary>
	/// Not assigned in this class; it receives the DisableCard, FreeCoinsCardPaused and
	/// ShopCardPaused messages.
	/// </summary>
	public GameObject shopHolder;
	
	/* NO MORE LIVES */
	private TextMesh noMoreLives_Price;
	private TextMesh noMoreLives_Timer;
	
	// Clicking
	private string clickedItem;
	/// <summary>
	/// Collider name under the pointer on release. A button acts only when this equals clickedItem
	/// from the press, so dragging off a button cancels it.
	/// </summary>
	private string releasedItem;

	// Animations
	private int noMoreLives_state = Animator.StringToHash("Base Layer.NoMoreLives_PopupUlaz");
	private int newstate = Animator.StringToHash("Base Layer.New State");
	
	/// <summary>
	/// While true, Update copies the clock text into the popup timer every frame.
	/// </summary>
	private bool noMoreLivesScreen;

	/// <summary>
	/// Set at the end of Awake. Pause events before then are ignored, because the text meshes are
	/// not cached yet.
	/// </summary>
	bool startFirst = false;
	/// <summary>
	/// Marks a popup opened while paused, or through showNoMoreLives. It selects the real-time
	/// close path and the pause-screen ad reload.
	/// </summary>
	bool letsPlay = false;

	/* PAUZA */
	bool animationDone;
	/// <summary>
	/// Makes the orthographicSize scaling of the popup happen once. Menu placement sets an absolute
	/// scale and clears it.
	/// </summary>
	bool postavljenScale = false;
	/// <summary>
	/// When true, buying from the popup also refreshes the main coins text.
	/// </summary>
	bool uMeniju = false;

	/* FACEBOOK STRANICA */
	public static string stranica = string.Empty;
	/// <summary>
	/// True from opening a page until the next pause, where the reward is paid. The pref of the
	/// same name holds the reward amount.
	/// </summary>
	private static bool otisaoDaLajkuje = false;
	public static string IDstranice = string.Empty;
	private static bool lajkovao = false;
	/// <summary>
	/// Reward amount stored by OpenPage under the otisaoDaLajkuje pref.
	/// </summary>
	private static int nagrada = 0;
	/// <summary>
	/// First part of the "place#amount" reward string. It selects which coins text the count-up
	/// animates: FreeCoins, Level or Shop.
	/// </summary>
	public static string lokacijaProvere = "Shop";

	AnimatorStateInfo state;
	Vector3 srcePlusPosition;

	Vector3 originalScale;
	/// <summary>
	/// True while a LifeCountDown runs. Update starts one whenever this is false and lives are
	/// missing, so every path that stops the countdown has to clear it.
	/// </summary>
	public static bool running = false;
	/// <summary>
	/// Shared deadline for the wall-clock waits in odbrojavanjePaused and otvaranjeStranice;
	/// repositionNoMoreLives_Paused uses a local of the same name.
	/// </summary>
	private static DateTime timeToShowNextElement;
	GameObject pressedItem;

	/// <summary>
	/// Set on resume. otvaranjeStranice clears it before opening the app link and reads it a second
	/// later to see whether focus left the game.
	/// </summary>
	bool leftApp = false;

	void OnApplicationPause(bool status)
	{
		if(startFirst)
		{
			// status is true when the app goes to the background and false when it comes back.
			if(status)
			{
				// The time of leaving is stored under the "M" keys together with count.
				// LifeCountDown uses them to credit lives for the time away, separately from the
				// deadline keys.
				PlayerPrefs.SetInt("dayM", System.DateTime.Now.Day);
				PlayerPrefs.SetInt("yearM", System.DateTime.Now.Year);
				PlayerPrefs.SetInt("hoursM", System.DateTime.Now.Hour);
				PlayerPrefs.SetInt("minutesM", System.DateTime.Now.Minute);
				PlayerPrefs.SetInt("monthM", System.DateTime.Now.Month);
				PlayerPrefs.SetInt("secondsM", System.DateTime.Now.Second);
				PlayerPrefs.SetFloat("count", startCount);
				PlayerPrefs.Save();

				PlayerPrefs.SetInt("LIVES", lifeLeft);
				PlayerPrefs.Save();

				// SAVEUJE MONEY ZA SVAKI SLUCAJ
				PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
				PlayerPrefs.Save();

				// The delay in seconds is (19 - lifeLeft) * trajanjeZivota + startCount, sent as a
				// string. For example, 3 lives and startCount 250 give 16 * 600 + 250 = 9850.
				if(lifeLeft<5)
				{
					// Exceptions from the Java bridge are swallowed, so the saves above stand and
					// the rest of the handler still runs.
					try{	//Toast kreira exception
						using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
							using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
								obj.Call("SendNotification",((19-lifeLeft)*trajanjeZivota+(int)startCount).ToString(),"Your lives are ready! Come back and play!",11223311);
							}
						}
					}
					catch{
					}
				}

				// These two are scheduled on every pause with fixed delays. Each of the three ids
				// is cancelled again on resume.
				try{	//Toast kreira exception
					using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
						using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
							obj.Call("SendNotification","86400","Bobo is waiting for new adventures!",11223312);
							obj.Call("SendNotification","432000","Come back and smash some evil baboons!",11223313);
						}
					}
				}
				catch{
				}

				// Leaving the app while a page visit is pending counts as the visit. The reward
				// amount is read from the pref before the keys below are deleted, so GiveReward
				// must run first.
				if(otisaoDaLajkuje)
				{
					otisaoDaLajkuje = false;

					Debug.Log("STVARNO LAJKOVAO, TREBA DA SE ISPOSHTUJE!");
					// DontRequireReceiver keeps this from logging an error when no DisableCard
					// handler exists.
					shopHolder.SendMessage("DisableCard", stranica, SendMessageOptions.DontRequireReceiver);
					GiveReward(lokacijaProvere+"#"+PlayerPrefs.GetInt("otisaoDaLajkuje"));

					PlayerPrefs.DeleteKey("otisaoDaLajkuje");
					PlayerPrefs.DeleteKey("IDstranice");
					PlayerPrefs.DeleteKey("stranica");
					PlayerPrefs.SetInt("Like"+stranica,1);
					PlayerPrefs.Save();
				}
			}
			else
			{
				// The resume path starts here. Coming back means the app was left, so a page that
				// was being opened went to the native app. Any countdown is stopped first, so the
				// fresh one started below recomputes from the saved timestamps instead of two
				// running at once.
				leftApp = true;

				running = false;
				StopCoroutine("LifeCountDown");

				// A missing LIVES key is treated as a fresh start at startLives.
				if(PlayerPrefs.HasKey("LIVES"))
				{
					lifeLeft = PlayerPrefs.GetInt("LIVES");
					zivotiText2.text = zivotiText.text = lifeLeft.ToString();
				}
				else
				{
					lifeLeft = startLives;
					zivotiText2.text = zivotiText.text = lifeLeft.ToString();
					PlayerPrefs.SetInt("LIVES", lifeLeft);
					PlayerPrefs.Save();
				}
				// The new countdown recomputes from the saved timestamps. At full lives, deleting
				// year makes the next ReduceLife base its deadline on now. Deleting yearM makes
				// LifeCountDown skip the time-away catch-up.
				if(lifeLeft<startLives){
					StartCoroutine("LifeCountDown");
				}
				else
				{
					PlayerPrefs.DeleteKey("yearM");
					PlayerPrefs.DeleteKey("year");
					PlayerPrefs.Save();
					vremeText.text = "MAX";
				}

				if(lifeLeft>=startLives){
					PlayerPrefs.DeleteKey("yearM");
					PlayerPrefs.DeleteKey("year");
					PlayerPrefs.Save();
				}

				zivotiText2.text = zivotiText.text = lifeLeft.ToString();

				// The player is back, so the three notifications scheduled on pause are cancelled
				// by their ids.
				try{	//Toast kreira exception
					using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
						using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
							obj.Call("CancelNotification",11223311);
							obj.Call("CancelNotification",11223312);
							obj.Call("CancelNotification",11223313);
						}
					}
				}
				catch{

				}
			}
		}
	}

	// Use this for initialization
	void Awake ()
	{
		// The object is kept across scene loads and given a fixed name, whatever the scene object
		// was called.
		DontDestroyOnLoad(this.gameObject);

		name = "LifeManager";
		
		// Cached by hierarchy path; if a child in the path is renamed, these lines throw.
		zivotiText = transform.FindChild("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1").GetComponent<TextMesh>();
		zivotiText2 = transform.FindChild("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber2").GetComponent<TextMesh>();
		vremeText = transform.FindChild("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/TextLifeClock").GetComponent<TextMesh>();
		
		// Fix layers
		transform.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/TextLifeClock").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber1").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayLife/Life1/TextLifeNumber2").GetComponent<Renderer>().sortingLayerID = 1;

		transform.Find("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu/LivesPrice").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu/LivesPrice").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Buy Button/BuyText").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Buy Button/BuyText").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Buy Button/Srce na popupu/No 1").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Buy Button/Srce na popupu/No 1").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Srce na popupu/No 1").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Srce na popupu/No 1").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/TableHeaderRed/No more lives text").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/TableHeaderRed/No more lives text").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/for").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/for2").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/or").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/Wait").GetComponent<Renderer>().sortingLayerID = 1;

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/for").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/for2").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/or").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/Wait").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;

		noMoreLives_Price = transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/NoMoreLives_Price").GetComponent<TextMesh>();
		noMoreLives_Timer = transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/Text/NoMoreLives_Timer").GetComponent<TextMesh>();

		noMoreLives_Price.GetComponent<Renderer>().sortingLayerID = 1;
		noMoreLives_Timer.GetComponent<Renderer>().sortingLayerID = 1;
		noMoreLives_Price.transform.GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		noMoreLives_Timer.transform.GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		
		// Fix money
		noMoreLives_Price.text = lifePrice.ToString();
		noMoreLives_Price.transform.GetChild(0).GetComponent<TextMesh>().text = lifePrice.ToString();
		transform.Find("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu/LivesPrice").GetComponent<TextMesh>().text = lifePrice.ToString();
		transform.Find("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu/LivesPrice").GetChild(0).GetComponent<TextMesh>().text = lifePrice.ToString();

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetChild(0).GetComponent<Renderer>().sortingLayerID = 1;
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/coins partikli 1").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = 1;

		// TURN OF NO MORE LIVES
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").gameObject.SetActive(false);

		// On the first run there is no LIVES key, so lives start full, stale deadline keys are
		// dropped and the count is stored.
		if(!PlayerPrefs.HasKey("LIVES")){	lifeLeft = startLives; zivotiText2.text = zivotiText.text = lifeLeft.ToString(); PlayerPrefs.DeleteKey("yearM"); PlayerPrefs.DeleteKey("year"); PlayerPrefs.Save(); PlayerPrefs.SetInt("LIVES", lifeLeft); PlayerPrefs.Save();}
		else	{
			lifeLeft = PlayerPrefs.GetInt("LIVES");
		}

		// Check if Recievedlifes
		if(PlayerPrefs.HasKey("TakeLife")){
			PlayerPrefs.DeleteKey("TakeLife");
			PlayerPrefs.Save();
			ReduceLife();
		}
	
		if( lifeLeft<startLives){
			StartCoroutine("LifeCountDown");
			
		}
		else
		{
			PlayerPrefs.DeleteKey("yearM");
			PlayerPrefs.DeleteKey("year");
			PlayerPrefs.Save();
			vremeText.text = "MAX";
		}

		zivotiText2.text = zivotiText.text = lifeLeft.ToString();

		// A page visit left pending when the game was closed is still rewarded on the next leave,
		// to its page and place, as WorldManager restores them.
		otisaoDaLajkuje = PlayerPrefs.HasKey("otisaoDaLajkuje");
		if(otisaoDaLajkuje)
		{
			lokacijaProvere = "FreeCoins";
			stranica = PlayerPrefs.GetString("stranica");
		}

		// From here on, OnApplicationPause may use the cached text meshes.
		startFirst = true;
	}

	/// <summary>
	/// Adds a life, capped at startLives, and stores it. At full lives the countdown stops, MAX is
	/// shown and the deadline keys are dropped. Below full, the stored full-lives deadline is moved
	/// trajanjeZivota earlier, undoing one ReduceLife shift. For example, 12:20:00 becomes
	/// 12:10:00. With no deadline stored, it becomes now minus one period.
	/// </summary>
	public void AddLife()
	{
		lifeLeft++;
		if(lifeLeft>startLives){
			lifeLeft = startLives;
		}
		
		zivotiText2.text = zivotiText.text = lifeLeft.ToString();
		if(lifeLeft==startLives){
			running = false;
			StopCoroutine("LifeCountDown");
			vremeText.text = "MAX";

			PlayerPrefs.DeleteKey("yearM");
			PlayerPrefs.DeleteKey("year");
			PlayerPrefs.Save();
		}
		
		PlayerPrefs.SetInt("LIVES", lifeLeft);
		PlayerPrefs.Save();

		zivotiText2.text = zivotiText.text = lifeLeft.ToString();

		#region Staro
		if(lifeLeft<startLives){
			int day = PlayerPrefs.GetInt("day");
			int month = PlayerPrefs.GetInt("month");
			int year = PlayerPrefs.GetInt("year");
			int hours = PlayerPrefs.GetInt("hours");
			int minutes = PlayerPrefs.GetInt("minutes");
			int seconds = PlayerPrefs.GetInt("seconds");

			DateTime a;
			if(year!=0)
				a = new DateTime(year, month, day, hours, minutes, seconds, 0).AddSeconds(-trajanjeZivota);
			else
				a = DateTime.Now.AddSeconds(-trajanjeZivota);
			
			PlayerPrefs.SetInt("day", a.Day);
			PlayerPrefs.SetInt("year", a.Year);
			PlayerPrefs.SetInt("hours", a.Hour);
			PlayerPrefs.SetInt("minutes", a.Minute);
			PlayerPrefs.SetInt("month", a.Month);
			PlayerPrefs.SetInt("seconds", a.Second);
			PlayerPrefs.Save();
		}
		#endregion
	}

	/// <summary>
	/// Removes a life and moves the stored full-lives deadline trajanjeZivota later. With no
	/// deadline (year 0) it starts from now. For example, 20 lives drop to 19 with a deadline of
	/// now + 600, and a second loss gives now + 1200. The deadline therefore marks when all lives
	/// are back.
	/// </summary>
	public void ReduceLife(){
		if(lifeLeft>startLives){
			lifeLeft = startLives;
		}
		lifeLeft--;
		// LoseLife plays only while at least one life remains.
		if(lifeLeft>0){
			transform.GetChild(0).GetComponent<Animator>().Play("LoseLife");
			}
		if(lifeLeft<0)
			lifeLeft = 0;
		
		PlayerPrefs.SetInt("LIVES", lifeLeft);
		PlayerPrefs.Save();
		
		zivotiText2.text = zivotiText.text = lifeLeft.ToString();

		int day = PlayerPrefs.GetInt("day");
		int month = PlayerPrefs.GetInt("month");
		int year = PlayerPrefs.GetInt("year");
		int hours = PlayerPrefs.GetInt("hours");
		int minutes = PlayerPrefs.GetInt("minutes");
		int seconds = PlayerPrefs.GetInt("seconds");

		DateTime t;
		if(year!=0)
			t = new DateTime(year, month, day, hours, minutes, seconds, 0).AddSeconds(trajanjeZivota);
		else
			t = DateTime.Now.AddSeconds(trajanjeZivota);
		
		PlayerPrefs.SetInt("day", t.Day);
		PlayerPrefs.SetInt("year", t.Year);
		PlayerPrefs.SetInt("hours", t.Hour);
		PlayerPrefs.SetInt("minutes", t.Minute);
		PlayerPrefs.SetInt("month", t.Month);
		PlayerPrefs.SetInt("seconds", t.Second);
		
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Schedules one native notification after secDuration seconds under a fixed id. Bridge errors
	/// are ignored.
	/// </summary>
	private void SendNotification(string text, int secDuration)
	{
		int id = 1112336;
		text = String.Empty;
		try{
			using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
					obj.Call("SendNotification",text,secDuration,id);
				}
			}
		}	
		catch{
			
		}
	}
	
	private IEnumerator LifeCountDown()
	{
		// The timer starts at a full period, and the catch-up below may change it.
		startCount = trajanjeZivota;
		
		running = true;

		vremeText.text = String.Empty;
		
		int day = PlayerPrefs.GetInt("day");
		int month = PlayerPrefs.GetInt("month");
		int year = PlayerPrefs.GetInt("year");
		int hours = PlayerPrefs.GetInt("hours");
		int minutes = PlayerPrefs.GetInt("minutes");
		int seconds = PlayerPrefs.GetInt("seconds");
		
		DateTime dateBegin, present;
		float total;

		// A nonzero year means a full-lives deadline exists. total is the deadline minus now, in
		// seconds, and is positive while lives are still refilling.
		if(year!=0)
		{
			dateBegin = new DateTime(year, month, day, hours, minutes, seconds, 0);
			present = DateTime.Now;
			
			total = (float)dateBegin.Subtract(present).TotalSeconds;
			
			if(total>0) // still not passed
			{
				// Reads the last pause/quit moment; when present, lives are credited for the time
				// away.
				day = PlayerPrefs.GetInt("dayM");
				month = PlayerPrefs.GetInt("monthM");
				year = PlayerPrefs.GetInt("yearM");
				hours = PlayerPrefs.GetInt("hoursM");
				minutes = PlayerPrefs.GetInt("minutesM");
				seconds = PlayerPrefs.GetInt("secondsM");
				if(year!=0)
				{
					Debug.Log(year+",,"+month+",,"+day+","+hours+",,"+minutes);
					dateBegin = new DateTime(year, month, day, hours, minutes, seconds, 0);
					total = (float)present.Subtract(dateBegin).TotalSeconds; // time since the last pause
					
					// Used as it stands when the time away did not outlast the saved count. For
					// example, count 500 and total 120 give 0 lives.
					int time = (int)(total/trajanjeZivota);
					
					startCount = PlayerPrefs.GetFloat("count");
					
					// If the time away exceeded what was left on the saved countdown, that
					// countdown finished too: one life, plus one for each whole trajanjeZivota after
					// it, and the remainder carries into the new timer. For example, count 200 and
					// total 1300 give 2 lives and startCount = 600 - (1300 - 200) % 600 = 100.
					if(PlayerPrefs.GetFloat("count")<total)
					{
						time = 1 + (int)((total - startCount)/trajanjeZivota);
						startCount = trajanjeZivota - (total - startCount) % trajanjeZivota;
						total = 0;
						
					}
					
					lifeLeft = lifeLeft + time;
					
					if(lifeLeft>startLives)
					{
						lifeLeft = startLives;
					}
					zivotiText2.text = zivotiText.text = lifeLeft.ToString();
					// The remainder is subtracted from startCount further down. In the branch
					// above it is 0, so nothing is subtracted.
					total = total % trajanjeZivota;
				}
				else
				{
					// Without a pause moment there is no time away to subtract.
					total = 0;
				}
				
				// Added as work around
				PlayerPrefs.DeleteKey("yearM");
				PlayerPrefs.Save();
				
			}
			else // dosao je na Max
			{
				// The deadline has passed, so all lives are back.
				lifeLeft = startLives;
				zivotiText2.text = zivotiText.text = lifeLeft.ToString();
				total = -total;
				vremeText.text = "MAX";
				running = false;
				
				PlayerPrefs.DeleteKey("yearM");
				PlayerPrefs.DeleteKey("year");
				PlayerPrefs.Save();

				StopCoroutine("LifeCountDown");
			}
			
			if(lifeLeft > startLives)
			{
				lifeLeft = startLives;
			}
			zivotiText2.text = zivotiText.text = lifeLeft.ToString();
			
			// Final decision after the catch-up: at full lives the timer shows MAX. Otherwise the
			// leftover seconds come off the count. For example, count 500 and total 120 leave
			// startCount at 380.
			if(lifeLeft==startLives)
			{
				PlayerPrefs.DeleteKey("yearM");
				PlayerPrefs.DeleteKey("year");
				PlayerPrefs.Save();
				vremeText.text = "MAX";
				running = false;
				StopCoroutine("LifeCountDown");
			}
			else if(lifeLeft<startLives)
			{
				startCount -= total % trajanjeZivota;
			}
			
			// The caught-up count is stored before the per-second loop begins.
			PlayerPrefs.SetInt("LIVES", lifeLeft);
			PlayerPrefs.Save();
		}
		
		// Waits one frame, then draws the count as mm:ss with zero padding. For example, 380 gives
		// 6 and 20, drawn as 06:20.
		yield return null;
		StringBuilder sb = new StringBuilder();

		int minutes2 = (int)startCount / 60;
		int seconds2 = (int)startCount % 60;
		
		if(minutes2<10)
			sb.Append("0").Append(minutes2);
		else
			sb.Append(minutes2);
		if(seconds2<10)
			sb.Append(":").Append("0").Append(seconds2);
		else
			sb.Append(":").Append(seconds2);
		 
		vremeText.text = sb.ToString();
		
		while(true)
		{
			// WaitForSeconds uses scaled time, so the clock stands still while timeScale is 0.
			yield return new WaitForSeconds(1);
			
			startCount--;
			
			// The count shows down to 00:00. The next tick makes it negative, which grants a life
			// and restarts the period. At full lives the loop ends with MAX.
			if(startCount>=0)
			{
				minutes2 = (int)startCount / 60;
				seconds2 = (int)startCount % 60;

				sb = new StringBuilder();
		
				if(minutes2<10)
					sb.Append("0").Append(minutes2);
				else
					sb.Append(minutes2);
				if(seconds2<10)
					sb.Append(":").Append("0").Append(seconds2);
				else
					sb.Append(":").Append(seconds2);
				 
				vremeText.text = sb.ToString();
			}
			else
			{
				lifeLeft++;
				if(lifeLeft>startLives)
				{
					lifeLeft = startLives;
				}
				PlayerPrefs.SetInt("LIVES", lifeLeft);
				PlayerPrefs.Save();
				zivotiText2.text = zivotiText.text = lifeLeft.ToString();
				if(lifeLeft>=startLives)
				{
					startCount = trajanjeZivota;
					PlayerPrefs.DeleteKey("yearM");
					PlayerPrefs.DeleteKey("year");
					PlayerPrefs.Save();
					vremeText.text = "MAX";
					break;
				}
				else
				{
					startCount = trajanjeZivota;
					minutes2 = (int)startCount / 60;
					seconds2 = (int)startCount % 60;

					sb = new StringBuilder();
			 		
					if(minutes2<10)
						sb.Append("0").Append(minutes2);
					else
						sb.Append(minutes2);
					if(seconds2<10)
						sb.Append(":").Append("0").Append(seconds2);
					else
						sb.Append(":").Append(seconds2);
					 
					vremeText.text = sb.ToString();
				}

			}
			
		}
		
		// Reached only through the break, so Update can start a new countdown after the next lost
		// life.
		running = false;
		
	}
	
	void Update ()
	{
		// if countdown is not up and is not running
		if(!running && lifeLeft<startLives)
		{
			// start it
			running = true;
			StartCoroutine("LifeCountDown");
		}

		// The popup timer mirrors the main clock, including its shadow child text.
		if(noMoreLivesScreen)
		{
			noMoreLives_Timer.text = vremeText.text;
			noMoreLives_Timer.transform.GetChild(0).GetComponent<TextMesh>().text = vremeText.text;
		}
		

		// On press, Buy Button shrinks to 0.8 of its scale as feedback. Other hit items only
		// remember their scale so the release can restore it.
		if(Input.GetMouseButtonDown(0))
		{
			// RaycastFunction returns an empty string on a miss, never null, so Equals can be
			// called on the result directly.
			clickedItem = RaycastFunction(Input.mousePosition);
				
			if(clickedItem.Equals("Buy Button"))
			{
				pressedItem = GameObject.Find(clickedItem);
				originalScale = pressedItem.transform.localScale;
				pressedItem.transform.localScale = originalScale * 0.8f;
			}
			else if(!clickedItem.Equals(String.Empty))
			{
				pressedItem = GameObject.Find(clickedItem);
				originalScale = pressedItem.transform.localScale;
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			releasedItem = RaycastFunction(Input.mousePosition);

			// With the buy panel open, a release on anything but ButtonPlus2 only closes the
			// panel, and the click goes no further.
			if(shopOpened && !releasedItem.Equals("ButtonPlus2"))
			{
				shopOpened = false;
				transform.GetChild(0).GetComponent<Animator>().Play("SrceZaKupovinuOdlazak");
			}
			else
			{
				if(!clickedItem.Equals(String.Empty) && pressedItem!=null)
					pressedItem.transform.localScale = originalScale;

				// A button acts only when the press and the release hit the same collider.
				if(clickedItem.Equals(releasedItem))
				{
					if(releasedItem.Equals("ButtonPlus1"))
					{
						if(PlaySounds.soundOn)
							PlaySounds.Play_Button_OpenLevel();
						if(lifeLeft<=19)
						{
							shopOpened = true;
							transform.GetChild(0).GetComponent<Animator>().Play("SrceZaKupovinuUlazak");
						}
						else
						{
							shopOpened = false;
							transform.GetChild(0).GetComponent<Animator>().Play("MaxLives");
						}
					}
					else if(releasedItem.Equals("ButtonPlus2"))
					{
						if(PlaySounds.soundOn)
							PlaySounds.Play_Button_OpenLevel();
						
						// Buying needs at least lifePrice coins and a missing life. AddLife runs
						// first, then the coins are taken and stored. For example, 1000 coins at
						// price 300 leave 700. The main coins text is refreshed from the stored
						// value.
						if(StagesParser.currentMoney >= lifePrice)
						{

							if(lifeLeft<startLives)
							{
								AddLife();
								
								if(PlaySounds.soundOn)
								{
									PlaySounds.Play_BuyLife();
									PlaySounds.Play_CoinsSpent();
								}
								
								StagesParser.currentMoney -= lifePrice;
								transform.parent.Find("CoinsBar").Find("coins partikli 1").GetComponent<ParticleSystem>().Play();
								PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
								PlayerPrefs.Save();
								
								GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
							}

							// Once lives are full, the panel closes by itself.
							if(lifeLeft==startLives)
							{
								shopOpened = false;
								transform.GetChild(0).GetComponent<Animator>().Play("SrceZaKupovinuOdlazak");
							}
						}
						else
						{
							if(PlaySounds.soundOn)
								PlaySounds.Play_NoMoreCoins();

							transform.parent.Find("CoinsBar").GetComponent<Animator>().Play("NoMoreCoins_Main");
						}
					}
					else if(releasedItem.Equals("Buy Button"))
					{
						// AddLife caps at startLives and the coins are taken. When lives become
						// full, the popup closes through the real-time path if it was opened
						// paused (letsPlay), otherwise through the scaled 0.75 s path.
						if(StagesParser.currentMoney >= lifePrice)
						{
							AddLife();
							transform.GetChild(0).GetComponent<Animator>().Play("GetLife");
							
							if(PlaySounds.soundOn)
							{
								PlaySounds.Play_BuyLife();
								PlaySounds.Play_CoinsSpent();
							}
							
							StagesParser.currentMoney -= lifePrice;
							PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
							PlayerPrefs.Save();
							
							transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
							transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetChild(0).GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
							
							if(uMeniju)
							{
								GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
							}


							if(lifeLeft == startLives)
							{
								noMoreLivesScreen = false;

								if(letsPlay)
								{
									transform.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupIzlaz");
									StartCoroutine(repositionNoMoreLives_Paused());
								}
								else
								{
									transform.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupIzlaz");
									StartCoroutine(repositionNoMoreLives());
								}
							}
						}
						else
						{
							if(PlaySounds.soundOn)
								PlaySounds.Play_NoMoreCoins();

							transform.GetChild(0).GetComponent<Animator>().Play("NoMoreCoins");
						}
					}
					else if(releasedItem.Equals("ButtonMain_NoMoreLives") || releasedItem.Equals("NoMoreLives_Back")) // Idi na glavni screen
					{


						if(PlaySounds.soundOn)
							PlaySounds.Play_Button_OpenLevel();
						
						// Closing from pause reloads the pause-screen ad. Otherwise the ad
						// reloaded depends on the scene build index: 1, 4, 3 (none) or any other.
						if(letsPlay)
						{
							letsPlay = false;
							transform.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupIzlaz");
							StartCoroutine(repositionNoMoreLives_Paused());

							FacebookNativeAd.showPause  = true;
							GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAd();

						}
						else
						{
							noMoreLivesScreen = false;
							transform.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupIzlaz");
							StartCoroutine(repositionNoMoreLives());

							if(Application.loadedLevel==1)
							{
								FacebookNativeAd.showMainScreen = true;
								GameObject.Find("Canvas/MainScreen/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAdWithDelay(1f);
							}
							else if(Application.loadedLevel == 4)
							{
								FacebookNativeAd.showLevels = true;
								GameObject.Find("Canvas/Levels/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAdWithDelay(0.5f);
							}
							else if(Application.loadedLevel==3)
							{
								// Do nothing
							}
							else
							{
								FacebookNativeAd.showFailed  = true;
								GameObject.Find("Canvas/LevelFailed/NativeAdHolder").GetComponent<FacebookNativeAd>().LoadAdWithDelay(0.5f);
							}
						}
					}	
					else if(releasedItem.Equals("CoinsBar") || releasedItem.Equals("TotalCoinsBar"))
					{
						if(PlaySounds.soundOn)
							PlaySounds.Play_Button_OpenLevel();

						// If time == 0 then in paused menu
						if(Time.timeScale==0)
						{
							// Which card opens depends on ShopManager.shopExists. When the
							// free-coins card opens, the visible native ad is cancelled and its
							// departure clip plays.
							if(!ShopManager.shopExists)
							{
								ShopManager.freeCoinsPreparation_Paused();
								shopHolder.SendMessage("FreeCoinsCardPaused");

								FacebookNativeAd.showPause  = false;
								GameObject.Find("Canvas/PausePopup/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
								GameObject.Find("Canvas/PausePopup/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
							}
							else
							{
								ShopManager.shopPreparation_Paused();
								shopHolder.SendMessage("ShopCardPaused");
							}
						}
						else
						{
							if(!ShopManager.shopExists)
							{
								StartCoroutine(ShopManager.OpenFreeCoinsCard());

								if(Application.loadedLevel==1)
								{
									FacebookNativeAd.showMainScreen  = false;
									GameObject.Find("Canvas/MainScreen/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
									GameObject.Find("Canvas/MainScreen/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
								}
								else if(Application.loadedLevel==4)
								{
									FacebookNativeAd.showLevels  = false;
									GameObject.Find("Canvas/Levels/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
									GameObject.Find("Canvas/Levels/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
								}
								else if(Application.loadedLevel==3)
								{
									// Do nothing
								}
								else
								{
									FacebookNativeAd.showFailed  = false;
									GameObject.Find("Canvas/LevelFailed/NativeAdHolder").GetComponent<FacebookNativeAd>().CancelInvoke();
									GameObject.Find("Canvas/LevelFailed/NativeAdHolder/AnimationHolder").GetComponent<Animator>().Play("NativeAdsDeparting");
								}

							}
							else
							{
								StartCoroutine(ShopManager.OpenShopCard());
							}
						}
					}
				}
			}
		}


		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape closes the buy panel the same way an outside tap does.
			if(shopOpened)
			{
				shopOpened = false;
				transform.GetChild(0).GetComponent<Animator>().Play("SrceZaKupovinuOdlazak");
			}

		}
	}

	public void ToggleExtension(bool state)
	{
		transform.Find("LifeMenagerAnimationHolder/HolderLife/GamePlayLifeHole/GamePlayExtenzion").gameObject.SetActive(state);

	}

	/* NO MORE LIVES */
	public void NoMoreLives(bool Meni)
	{
		// Opens the popup. With Meni, it uses a fixed scale, sits 4 units in front of the camera
		// and clears postavljenScale. Otherwise the scale is multiplied once by orthographicSize /
		// 12.5 (size 10 gives 0.8) and the popup sits 25 units in front. Opening while paused sets
		// letsPlay.
		noMoreLivesScreen = true;

		// fix layers o animaciji
		transform.GetChild(0).GetComponent<Animation>()["BuyButtonPulse_A"].layer = 3;
		transform.GetChild(0).GetComponent<Animation>()["NoMoreLives_PopupUlaz_A"].layer = 2;

		// fix size and position
		if(Meni)
		{
			uMeniju = true;
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale = new Vector3(4.06072f,4.06072f,4.06072f);
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = Camera.main.transform.position - Vector3.forward * 4;

			postavljenScale = false;
		}
		else
		{
			uMeniju = false;
			if(!postavljenScale)
			{
				transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale = transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale * Camera.main.orthographicSize / 12.5f;
				postavljenScale = true;
			}

			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = Camera.main.transform.position - Vector3.forward * 25;
		}
		noMoreLives_Timer.text = vremeText.text;


		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetChild(0).GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").gameObject.SetActive(true);
		if(Time.timeScale==0)
		{
			letsPlay = true;
		}

		transform.GetChild(0).GetComponent<Animator>().Play("NoMoreLives_PopupUlaz");
	}

	/// <summary>
	/// Like NoMoreLives, but it always sets letsPlay. With Meni it shows the Back button and hides
	/// the main-screen button, and the reverse otherwise. While paused, both clips run through
	/// AnimationExtensions.Play in coroutines; otherwise the entry clip is played directly.
	/// </summary>
	public void showNoMoreLives(bool Meni)
	{
		transform.GetChild(0).GetComponent<Animation>()["BuyButtonPulse_A"].layer = 1;
		transform.GetChild(0).GetComponent<Animation>()["NoMoreLives_PopupUlaz_A"].layer = 2;

		letsPlay = true;
		noMoreLivesScreen = true;
		// fix size
		if(Meni)
		{
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale = new Vector3(4.06072f,4.06072f,4.06072f);
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = Camera.main.transform.position - Vector3.forward * 8;
			postavljenScale = false;

			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/NoMoreLives_Back").gameObject.SetActive(true);
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/ButtonMain_NoMoreLives").gameObject.SetActive(false);
		}
		else
		{

			// Scaled once, as in NoMoreLives, so repeated calls do not compound.
			if(!postavljenScale)
			{
				transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale = transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").localScale * Camera.main.orthographicSize / 12.5f;
				postavljenScale = true;
			}
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = Camera.main.transform.position - Vector3.forward * 10;

			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/NoMoreLives_Back").gameObject.SetActive(false);
			transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/Table/ButtonMain_NoMoreLives").gameObject.SetActive(true);

		}

		noMoreLives_Timer.text = vremeText.text;


		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives/HolderTable/TotalCoinsBar/TotalCoinsText").GetChild(0).GetComponent<TextMesh>().text = PlayerPrefs.GetInt("TotalMoney").ToString();
		
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").gameObject.SetActive(true);

		if(Time.timeScale==0)
		{
			StartCoroutine(showNoMoreLivesAnim("NoMoreLives_PopupUlaz_A"));

			StartCoroutine(showNoMoreLivesAnim("BuyButtonPulse_A"));
		}
		else
		{
			transform.GetChild(0).GetComponent<Animation>().Play("NoMoreLives_PopupUlaz_A");
		}
	}

	/// <summary>
	/// Waits until the played clip reports completion through animationDone, then resets the flag
	/// for the next use. animationDone is shared, so overlapping calls end together.
	/// </summary>
	IEnumerator showNoMoreLivesAnim(string ime)
	{
		StartCoroutine(AnimationExtensions.Play(transform.GetChild(0).GetComponent<Animation>(), ime, false, delegate {animationDone = true;}));

		while(!animationDone)
		{
			yield return null;
		}

		animationDone = false;
	}

	/* PAUZA */
	IEnumerator PlayAnim()
	{
		// Drives the Animator by hand from real time, independent of timeScale. Each frame it
		// passes the accumulated real seconds divided by 100 to Animator.Update, and it stops once
		// 100 real seconds have built up. For example, after 2 s it passes 0.02.
		bool isPlaying = true;
		float _startTime = 0.0f;
		float _progressTime = 0.0f;
		float _timeAtLastFrame = 0.0f;
		float _timeAtCurrentFrame = 0.0f;
		float deltaTime = 0.0f;
		float normTime = 0f;
		
		_timeAtLastFrame = Time.realtimeSinceStartup;

		while(isPlaying)
		{
			_timeAtCurrentFrame = Time.realtimeSinceStartup;
			deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
			_timeAtLastFrame = _timeAtCurrentFrame;
			_progressTime += deltaTime;
			normTime = _progressTime / 100.0f;

			transform.GetChild(0).GetComponent<Animator>().Update(normTime);

	        if( _progressTime >= 100.0f )
	        {
				isPlaying = false;
	        }
			
			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}

	IEnumerator repositionNoMoreLives()
	{
		// Gives the exit clip time to play before the popup is parked at (50, 50, 0) and
		// deactivated.
		yield return new WaitForSeconds(0.75f);
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = new Vector3(50, 50, 0);
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").gameObject.SetActive(false);
	}

	IEnumerator repositionNoMoreLives_Paused()
	{
		// Waits 0.5 s of wall-clock time, because scaled waits do not finish while timeScale is 0.
		DateTime timeToShowNextElement = DateTime.Now.AddSeconds(0.5);
		while(DateTime.Now < timeToShowNextElement)
		{
			yield return null;
		}

		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").position = new Vector3(50, 50, 0);
		transform.Find("LifeMenagerAnimationHolder/HolderNoMoreLives").gameObject.SetActive(false);
	}

	void postaviPoziciju()
	{
		// Saves the buy panel's local position for preuzmiPoziciju to restore.
		srcePlusPosition = transform.FindChild("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu").localPosition;
	}

	void preuzmiPoziciju()
	{
		transform.FindChild("LifeMenagerAnimationHolder/HolderLife/SrceZaKupovinu").localPosition = srcePlusPosition;
	}



	private string RaycastFunction(Vector3 vector)
	{
		Ray ray;
		RaycastHit hitInfo;
		
		// The hit collider's name is compared against button names, so those colliders must be
		// named exactly.
		ray = Camera.main.ScreenPointToRay(vector);
		
		// Any distance, and only colliders on the GUI layer.
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI"))) 
		{
			return hitInfo.collider.name;
		}
		
		return String.Empty;
	}


	/// <summary>
	/// Saves the same state as the pause handler and schedules the same notifications. A pending
	/// page reward is not paid here.
	/// </summary>
	void OnApplicationQuit()
	{
		PlayerPrefs.SetInt("dayM", System.DateTime.Now.Day);
		PlayerPrefs.SetInt("yearM", System.DateTime.Now.Year);
		PlayerPrefs.SetInt("hoursM", System.DateTime.Now.Hour);
		PlayerPrefs.SetInt("minutesM", System.DateTime.Now.Minute);
		PlayerPrefs.SetInt("monthM", System.DateTime.Now.Month);
		PlayerPrefs.SetInt("secondsM", System.DateTime.Now.Second);
		PlayerPrefs.SetFloat("count", startCount);
		PlayerPrefs.Save();

		PlayerPrefs.SetInt("LIVES", lifeLeft);
		PlayerPrefs.Save();

		// SAVEUJE MONEY ZA SVAKI SLUCAJ
		PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
		PlayerPrefs.Save();

		if(lifeLeft<5)
		{
			try{	//Toast kreira exception
				using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
					using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
						obj.Call("SendNotification",((19-lifeLeft)*trajanjeZivota+(int)startCount).ToString(),"Your lives are ready! Come back and play!",11223311);
					}
				}
			}
			catch{
			}
		}

		try{	//Toast kreira exception
			using (var javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (var obj = javaClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
					obj.Call("SendNotification","86400","Bobo is waiting for new adventures!",11223312);
					obj.Call("SendNotification","432000","Come back and smash some evil baboons!",11223313);
				}
			}
		}
		catch{
		}
	}

	


	/* FACEBOOL STRANICA */
	void GiveReward(string nagrada)
	{
		// Expects "place#amount", for example "Shop#1000". The amount is added to currentMoney and
		// stored at once. The count-up variant is chosen by timeScale, since scaled waits stall
		// while paused.
		string[] nagrade = nagrada.Split('#');

		StagesParser.currentMoney += int.Parse(nagrade[1]);
		PlayerPrefs.SetInt("TotalMoney", StagesParser.currentMoney);
		PlayerPrefs.Save();


		if(Time.timeScale == 0)
			StartCoroutine(odbrojavanjePaused(nagrade[0]));
		else
			StartCoroutine(odbrojavanje(nagrade[0]));


	}
	

	IEnumerator odbrojavanje(string nagrada)
	{
		// Shows the reward by counting the displayed coins text up to currentMoney in steps of a
		// tenth of the difference.
		yield return new WaitForSeconds(0.5f);

		TextMesh moneyText = null;
		TextMesh senka = null;

		if(nagrada == "FreeCoins")
			moneyText = GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>();
		else if(nagrada == "Level")
		{
			moneyText = GameObject.Find("TotalCoinsText").GetComponent<TextMesh>();
			senka = moneyText.transform.GetChild(0).GetComponent<TextMesh>();

			GameObject.Find("_GameManager").SendMessage("iskljuciLajkovanuStranicu");
		}
		else if(nagrada == "Shop")
		{
			moneyText = GameObject.Find("TextFreeCoinsUp1").GetComponent<TextMesh>();
		}

		int currentMoney = int.Parse(moneyText.text);
		// For example, a shown 500 and currentMoney 1500 give a step of 100, so 500, 600 … 1500
		// are drawn 0.05 s apart.
		int step = (StagesParser.currentMoney - currentMoney)/10;

		if(PlaySounds.soundOn)
			PlaySounds.Play_CoinsSpent();

		while(currentMoney <= StagesParser.currentMoney)
		{
			moneyText.text = currentMoney.ToString();
			if(senka!=null)
				senka.text = moneyText.text;

			yield return new WaitForSeconds(0.05f);

			currentMoney += step;
		}

		// A closing effect per place. Level also waits 0.5 s and then sends makniPopupRate.
		if(nagrada == "Level")
		{
			GameObject.Find("RateAnimationHolder").GetComponent<Animator>().Play("GetCoinsSparkleGame");

			yield return new WaitForSeconds(0.5f);

			GameObject.Find("_GameManager").SendMessage("makniPopupRate");
		}
		else if(nagrada == "FreeCoins")
			transform.parent.Find("CoinsBar").GetComponent<Animator>().Play("GetCoinsSparkle");
		else if(nagrada == "Shop")
			GameObject.Find("TextFreeCoinsUp1").GetComponent<Animation>().Play("CoinSparkle_A");
		
	}	

	IEnumerator odbrojavanjePaused(string nagrada)
	{
		Debug.Log("ovde nikako nije trebao da udje");
		// Same count-up as odbrojavanje, but every wait is a wall-clock DateTime loop, so it runs
		// while timeScale is 0.
		timeToShowNextElement = System.DateTime.Now.AddSeconds(0.5);
		while(System.DateTime.Now < timeToShowNextElement)
			yield return null;

		TextMesh moneyText = null;
		TextMesh senka = null;

		if(nagrada == "FreeCoins")
			moneyText = GameObject.Find("TotalCoinsText_Main").GetComponent<TextMesh>();
		else if(nagrada == "Level")
		{
			moneyText = GameObject.Find("TotalCoinsText").GetComponent<TextMesh>();
			senka = moneyText.transform.GetChild(0).GetComponent<TextMesh>();
		}
		else if(nagrada == "Shop")
		{
			moneyText = GameObject.Find("TextFreeCoinsUp1").GetComponent<TextMesh>();
		}

		int currentMoney = int.Parse(moneyText.text);
		int step = (StagesParser.currentMoney - currentMoney)/10;

		if(PlaySounds.soundOn)
			PlaySounds.Play_CoinsSpent();
		
		while(currentMoney <= StagesParser.currentMoney)
		{
			moneyText.text = currentMoney.ToString();
			if(senka!=null)
				senka.text = moneyText.text;

			timeToShowNextElement = System.DateTime.Now.AddSeconds(0.05f);
			while(System.DateTime.Now < timeToShowNextElement)
				yield return null;

			currentMoney += step;
		}

		if(nagrada == "Level")
		{
			GameObject.Find("RateAnimationHolder").GetComponent<Animator>().Play("GetCoinsSparkleGame");

			timeToShowNextElement = System.DateTime.Now.AddSeconds(0.50);
			while(System.DateTime.Now < timeToShowNextElement)
				yield return null;

			GameObject.Find("_GameManager").SendMessage("makniPopupRate");
		}
		else if(nagrada == "FreeCoins")
			transform.parent.Find("CoinsBar").GetComponent<Animator>().Play("GetCoinsSparkle");
		else if(nagrada == "Shop")
			GameObject.Find("TextFreeCoinsUp1").GetComponent<Animation>().Play("CoinSparkle_A");
		
	}

	/// <summary>
	/// Plays a clip on another object with real-time animation and waits for it to finish, sharing
	/// animationDone with showNoMoreLivesAnim.
	/// </summary>
	IEnumerator PausedAnim(Transform obj, string ime)
	{
		StartCoroutine(AnimationExtensions.Play(obj.GetComponent<Animation>(), ime, false, delegate {animationDone = true;}));

		while(!animationDone)
		{
			yield return null;
		}
		
		animationDone = false;
	}

	
	void ZatvoriAplikaciju()
	{
		// Ends the application.
		Application.Quit();
	}

	void OpenPage()
	{
		// Only the two stranica values matched here do anything. Each sets the page id and a
		// reward of 1000, starts opening the page, and stores the pending visit. The reward amount
		// goes under the otisaoDaLajkuje pref, which survives a restart.
		if(stranica == "BananaIsland")
		{
			IDstranice = "100000000000001";
			nagrada = 1000;

			StartCoroutine(otvaranjeStranice("https://www.facebook.com/pages/Banana-Island/100000000000001","BananaIsland"));

			otisaoDaLajkuje = true;
			PlayerPrefs.SetInt("otisaoDaLajkuje",nagrada);
			PlayerPrefs.SetString("IDstranice",IDstranice);
			PlayerPrefs.SetString("stranica",stranica);
			PlayerPrefs.Save();
		}
		else if(stranica == "Zenvirix")
		{
			IDstranice = "100000000000002";
			nagrada = 1000;

			StartCoroutine(otvaranjeStranice("https://www.facebook.com/ExampleStudioGames","Zenvirix"));
		
			otisaoDaLajkuje = true;
			PlayerPrefs.SetInt("otisaoDaLajkuje",nagrada);
			PlayerPrefs.SetString("IDstranice",IDstranice);
			PlayerPrefs.SetString("stranica",stranica);
			PlayerPrefs.Save();
		}
	}

	IEnumerator otvaranjeStranice(string url, string imeStranice)
	{
		// leftApp is cleared so that only a resume after this point counts as the app link having
		// opened.
		leftApp = false;
		
		string ID_stranice = String.Empty;

		if(imeStranice == "BananaIsland")
		{
			ID_stranice = "100000000000001";
			stranica = imeStranice;
		}
		else if(imeStranice == "Zenvirix")
		{
			ID_stranice = "100000000000002";
			stranica = imeStranice;
		}
		
		// Network connection check
		WWW www = new WWW("http://www.google.com");
		
		yield return www;

		if(String.IsNullOrEmpty(www.error))
		{
		
			otisaoDaLajkuje = true;
			// Tries the native app link first, then waits 1 s of wall-clock time. If the resume
			// handler set leftApp in that time, the app opened; otherwise the web url is opened
			// instead.
			Application.OpenURL ("fb://page/"+ID_stranice);
			
			Debug.Log("poceo da otvara");
			timeToShowNextElement = System.DateTime.Now.AddSeconds(1);
			while(System.DateTime.Now < timeToShowNextElement)
			{
				yield return null;
			}


			if(leftApp)
			{
				leftApp = false;
				Debug.Log("ima facebook aplikaciju trebalo bi");
			}
			else
			{
				Application.OpenURL(url);
				Debug.Log("nema facebook aplikaciju izgleda, otvara url");
			}
				
			PlayerPrefs.SetInt("Like"+stranica,1);
			PlayerPrefs.Save();
		}
		else
		{
			// Offline the page never opens, so the visit that OpenPage marked is not rewarded.
			otisaoDaLajkuje = false;
			PlayerPrefs.DeleteKey("otisaoDaLajkuje");
			PlayerPrefs.Save();
		}
	}
}
