/*
 * Scrubs a paused splineMove tween by hand with the arrow keys and drives the Animator's Speed
 * parameter while it moves.
 */
using UnityEngine;
using DG.Tweening;
using SWS;

public class PathInputDemo : MonoBehaviour {

    private splineMove move;
    private Animator animator;

    public float progress = 0;
    public float speedMultiplier = 10;

    // Initialization
    void Start () {
        animator = GetComponent<Animator>();
        move = GetComponent<splineMove>();
        move.StartMove();
        // StartMove creates the tween and Pause(0) halts it at once, so Update can set
        // fullPosition directly; Update assumes that tween exists.
        move.Pause(0);
        progress = 0;
    }
	
	// Update is called once per frame
	void Update () {

        // progress is tween time in seconds. It changes by deltaTime × 10 × speedMultiplier/100,
        // so the default 10 moves one second of tween per real second.
        float percentMulti = speedMultiplier / 100f;
        float duration = move.tween.Duration();

        if (Input.GetKey(KeyCode.RightArrow) == true)
        {
            progress += (Time.deltaTime * 10f) * percentMulti;
            progress = Mathf.Clamp(progress, 0f, duration);
            move.tween.fullPosition = progress;
        }

        if (Input.GetKey(KeyCode.LeftArrow) == true)
        {
            progress -= (Time.deltaTime * 10f) * percentMulti;
            progress = Mathf.Clamp(progress, 0f, duration);
            move.tween.fullPosition = progress;
        }

        if(Input.GetKey(KeyCode.RightArrow) == true || Input.GetKey(KeyCode.LeftArrow) == true)
        {
            // Speed is nonzero only while a key is held and progress is strictly between the
            // tween's start and end.
            if (progress != 0 && progress != duration)
                animator.SetFloat("Speed", move.speed);
            else
                animator.SetFloat("Speed", 0);
        }
        else
            animator.SetFloat("Speed", 0);
    }

    void LateUpdate()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            Vector3 lea = transform.localEulerAngles;
            lea.y += 180;
            transform.localEulerAngles = lea;
        }
    }
}
