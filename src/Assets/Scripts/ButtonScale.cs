/*
 * Turns a press-and-hold on this object's collider into a click on the sibling Click component. It
 * also grows the object toward targetScale while the pointer holds on it and shrinks it back to
 * initScale otherwise. Each frame Update first eases the scale, then raycasts from the main camera
 * while the left button is down to set or clear onButton. On release it calls OnClick only if the
 * Click_delay coroutine has had time to set canClick. A click therefore needs the button held on
 * the collider for at least 0.25 seconds and released without sliding off.
 */
using UnityEngine;
using System.Collections;

public class ButtonScale : MonoBehaviour {
    bool onButton;
    bool canClick;

    public Vector3 initScale;
    public Vector3 targetScale;
    public float delay;

    private Click s_click;

	// Use this for initialization
	void Start () {
        // Overwrites any inspector value; the scale step per second is 1/delay, about 2.86 with
        // 0.35.
        delay = 0.35f;
        s_click = GetComponent<Click>();
	}
	
	// Update is called once per frame
	void Update () {
	    // When a TweenScale is attached, manual easing pauses while it plays and onButton is
	    // cleared each frame, so a release during the tween fires no click.
	    if(GetComponent<TweenScale>() != null)
        {
            if (onButton && transform.localScale != targetScale && !GetComponent<TweenScale>().enabled) 
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, Time.deltaTime * (1f / delay));
            }
            else if (!onButton && transform.localScale != initScale && !GetComponent<TweenScale>().enabled)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, initScale, Time.deltaTime * (1f / delay));
            }


            if (GetComponent<TweenScale>().enabled && onButton)
            {
                onButton = false;
            }
        }
        else
        {
            if (onButton && transform.localScale != targetScale) 
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, Time.deltaTime * (1f / delay));
            }
            else if(!onButton && transform.localScale != initScale)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, initScale, Time.deltaTime * (1f / delay));
            }
        }

        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // A hit beyond 100 units, or a hit on another collider, counts as leaving the button
            // and cancels the pending click timer.
            if(Physics.Raycast(ray, out hit, 100f))
            {
                if (hit.collider == GetComponent<Collider>())
                {
                    if (!onButton)
                    {
                        onButton = true;
                        StartCoroutine("Click_delay", 0.25f); //Must be equal to the delay of the animation to be sure that the mouse is still on the button before the next click occurs
                    }
                }
                else 
                {
                    if (onButton)
                    {
                        onButton = false;
                        canClick = false;
                        StopCoroutine("Click_delay");
                    }
                }
            }
            else
            {
                if (onButton)
                {
                    onButton = false;
                    canClick = false;
                    StopCoroutine("Click_delay");
                }
            }
        }
        else
        {
            if (onButton)
            {
                onButton = false;
                if (canClick)
                {
                    s_click.OnClick();
                    canClick = false;
                }
                else
                {
                    canClick = false;
                    StopCoroutine("Click_delay");
                }
            }
        }
	}

    /// <summary>
    /// Started by name so that StopCoroutine with the same string can cancel it when the pointer
    /// leaves or is released early.
    /// </summary>
    IEnumerator Click_delay(float clickDelay)
    {
        yield return new WaitForSeconds(clickDelay);
        if (!canClick)
        {
            canClick = true;
        }
    }
}
