/*
 * Moves the monkey by setting Rigidbody2D velocity each physics step, and it lands at a fixed
 * height taken in Awake instead of on colliders. Update reads input and starts jumps, while
 * FixedUpdate applies the run speed, follows a held liana and handles landing. A landing resets
 * grounded and the second-jump flag. Trigger contacts either change state or forward messages to
 * the _GameManager found in Start, so Start has to run before any trigger arrives.
 */
using UnityEngine;

/// <summary>
/// The running monkey (tagged "Monkey", with a Rigidbody2D and a 2D box). It runs right while its
/// state is running, jumps on a tap off the buttons or Space (a second jump in the air only with
/// DupliSkok), hangs on a liana until OtkaciMajmuna, and reports what it touches to _GameManager.
/// </summary>
public class MonkeyController2D : MonoBehaviour
{
    public enum State { idle, running, stopped }

    public State state = State.idle;
    public float runAnimationSpeed = 1f;
    public float runSpeed = 8f;
    public float jumpSpeed = 12f;
    public bool DupliSkok = true;
    [HideInInspector]
    public bool lijana = false;

    private Rigidbody2D body;
    private GameObject gameManager;
    private Manage manage;
    private Transform liana;
    /// <summary>
    /// Height the monkey stands at when Awake runs; every landing snaps back to it, so this y is
    /// the floor for the whole level.
    /// </summary>
    private float groundY;
    private bool grounded = true;
    /// <summary>
    /// Set when the air jump is used and cleared only on landing, so at most one extra jump is
    /// possible per time in the air.
    /// </summary>
    private bool drugiSkok = false;

    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        groundY = transform.position.y;
    }

    void Start()
    {
        gameManager = GameObject.Find("_GameManager");
        manage = gameManager.GetComponent<Manage>();
    }

    void Update()
    {
        // Jumps are also ignored while time is stopped at timeScale 0 and while hanging on a
        // liana.
        if (state != State.running || Time.timeScale == 0 || lijana)
        {
            return;
        }

        // A press on a button (Pause, the coins bar) is the button's, not a jump.
        if ((Input.GetMouseButtonDown(0) && Manage.RaycastFunction(Input.mousePosition) == string.Empty) || Input.GetKeyDown(KeyCode.Space))
        {
            if (grounded)
            {
                Jump();
            }
            else if (DupliSkok && !drugiSkok)
            {
                drugiSkok = true;
                Jump();
            }
        }
    }

    void FixedUpdate()
    {
        if (lijana)
        {
            body.velocity = new Vector2(0, 0);
            // While hanging, velocity is zeroed and the position is copied from the liana on every
            // physics step, so the monkey moves with it and keeps its own z.
            transform.position = new Vector3(liana.position.x, liana.position.y, transform.position.z);
            return;
        }
        if (state != State.running)
        {
            body.velocity = new Vector2(0, body.velocity.y);
        }
        else
        {
            // Horizontal speed is the product of the two fields, for example 8 × 1 = 8 units per
            // second; vertical speed is left to gravity.
            body.velocity = new Vector2(runSpeed * runAnimationSpeed, body.velocity.y);
        }
        // A landing needs the monkey to be at or below the floor and not rising; velocity.y is
        // zero or negative only once a jump's upward speed is spent.
        if (transform.position.y <= groundY && body.velocity.y <= 0)
        {
            transform.position = new Vector3(transform.position.x, groundY, transform.position.z);
            body.velocity = new Vector2(body.velocity.x, 0);
            grounded = true;
            drugiSkok = false;
        }
    }

    void Jump()
    {
        grounded = false;
        body.velocity = new Vector2(body.velocity.x, jumpSpeed);
        // Raising the monkey 0.01 above groundY makes the landing check's position test fail too,
        // until it falls back.
        transform.position += Vector3.up * 0.01f;
    }

    /// <summary>
    /// Lets go of the liana and runs on, with a jump.
    /// </summary>
    public void OtkaciMajmuna()
    {
        lijana = false;
        liana = null;
        grounded = false;
        // Gives run speed and jump speed together; because grounded is false, a tap in the air
        // then counts as the second jump if it is allowed.
        body.velocity = new Vector2(runSpeed * runAnimationSpeed, jumpSpeed);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (state != State.running)
        {
            return;
        }

        switch (col.tag)
        {
            case "Novcic":
                col.gameObject.SetActive(false);
                StagesParser.currentMoney += manage.PowerUp_doubleCoins ? 2 : 1;
                gameManager.SendMessage("CoinAdded");
                break;
            case "Magnet":
                col.gameObject.SetActive(false);
                gameManager.SendMessage("ApplyPowerUp", 1);
                break;
            case "DoubleCoins":
                col.gameObject.SetActive(false);
                gameManager.SendMessage("ApplyPowerUp", 2);
                break;
            case "ShieldPowerUp":
                col.gameObject.SetActive(false);
                gameManager.SendMessage("ApplyPowerUp", 3);
                break;
            case "Enemy":
                // With the shield, the enemy is hidden and ApplyPowerUp is sent with -3 instead of
                // failing the run.
                if (manage.PowerUp_shield)
                {
                    col.gameObject.SetActive(false);
                    gameManager.SendMessage("ApplyPowerUp", -3);
                }
                else
                {
                    // Once stopped, later triggers are ignored and FixedUpdate zeroes the
                    // horizontal speed.
                    state = State.stopped;
                    gameManager.SendMessage("showFailedScreen");
                }
                break;
            case "Finish":
                state = State.stopped;
                gameManager.SendMessage("ShowWinScreen");
                break;
            case "Lijana":
                lijana = true;
                liana = col.transform;
                break;
        }
    }
}
