/*
 * Animates one bubble sprite in a repeating cycle: it stays hidden for a random wait, then appears
 * 0.5 below the last selected left-gauge element and moves along y toward 0.5 above the gauge's
 * bottom transform, after which it hides again and the cycle restarts. Start and the Delay
 * coroutine roll the same random speed, sideways tween, scale and wait. Update does the vertical
 * motion only while canMove is set. The script moves its parent transform, so the parent carries
 * the bubble.
 */
using UnityEngine;
using System.Collections;

public class Bubbles : MonoBehaviour {
    private bool canMove;
    private float speed;
    private float speedX;
    private float scale;
    private float delay;

    public bool isUISprite;

    // Use this for initialization
    void Start () {
        // Reads the last entry of l_allGaugeSelected, so that list must not be empty when the
        // bubble starts.
        transform.parent.position = new Vector3(transform.parent.position.x, GameManager.Instance.s_leftGauge.l_allGaugeSelected[GameManager.Instance.s_leftGauge.l_allGaugeSelected.Count - 1].transform.position.y - 0.5f, transform.parent.position.z);

        canMove = false;

        // Integer Random.Range excludes its maximum, so speed is 1 to 4 units per second and the
        // wait is 0 to 2 seconds; scale uses the float overload.
        speed = Random.Range(1, 5);
        speedX = Random.Range(1, 3);
        scale = Random.Range(0.2f, 1f);
        delay = Random.Range(0, 3);

        // speedX is 1 or 2, which gives a sideways sway of 1 or 0.5 seconds.
        GetComponent<TweenPosition>().duration = 1f / speedX;

        GetComponent<TweenPosition>().from = new Vector3(Random.Range(-130f, -90f), 0f, 0f);
        GetComponent<TweenPosition>().to = new Vector3(Random.Range(-90f, -50f), 0f, 0f);

        transform.localScale = new Vector3(scale, scale, scale);

        StartCoroutine(Delay(delay));
    }
	
	// Update is called once per frame
	void Update () {
	    if(canMove && transform.parent.position.y < GameManager.Instance.s_leftGauge.t_botGauge.position.y + 0.5f) 
        {
            transform.parent.position = Vector3.MoveTowards(transform.parent.position, new Vector3(transform.parent.position.x, GameManager.Instance.s_leftGauge.t_botGauge.position.y + 0.5f, transform.parent.position.z), Time.deltaTime * speed);
        }
        else if(canMove)
        {
            // Starting the coroutine hides the sprite at once, because it runs up to its first
            // yield inside this call; clearing canMove then stops Update from starting it again on
            // the next frame.
            StartCoroutine(Delay(delay));
            canMove = false;
        }
	}

    IEnumerator Delay(float delay)
    {
        if (isUISprite)
        {
            GetComponent<UISprite>().enabled = false;
        }
        else
        {
            transform.GetComponent<Renderer>().enabled = false;
        }

        yield return new WaitForSeconds(delay);

        if (!canMove)
        {
            if (isUISprite)
            {
                GetComponent<UISprite>().enabled = true;
            }
            else
            {
                transform.GetComponent<Renderer>().enabled = true;
            }


            transform.parent.position = new Vector3(transform.parent.position.x, GameManager.Instance.s_leftGauge.l_allGaugeSelected[GameManager.Instance.s_leftGauge.l_allGaugeSelected.Count - 1].transform.position.y - 0.5f, transform.parent.position.z);

            canMove = true;

            speed = Random.Range(1, 5);
            speedX = Random.Range(1, 3);
            scale = Random.Range(0.2f, 1f);
            delay = Random.Range(0, 3);

            GetComponent<TweenPosition>().duration = 1f / speedX;

            GetComponent<TweenPosition>().from = new Vector3(Random.Range(-130f, -90f), 0f, 0f);
            GetComponent<TweenPosition>().to = new Vector3(Random.Range(-90f, -50f), 0f, 0f);

            transform.localScale = new Vector3(scale, scale, scale);
            
        }
    }
}
