/*
 * Caches the Monkey-tagged MonkeyController2D in Awake; OtkaciMajmuna forwards to it only while
 * its lijana flag is set.
 */
using UnityEngine;

public class LianaAnimationEvent : MonoBehaviour
{
    private MonkeyController2D player;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Monkey").GetComponent<MonkeyController2D>();
    }

    void OtkaciMajmuna()
    {
        if (player.lijana)
        {
            player.OtkaciMajmuna();
        }
    }
}
