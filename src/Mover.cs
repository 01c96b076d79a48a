/*
 * Steers the player toward the mouse cursor each frame and reacts to triggers: goals are counted
 * and destroyed, guide triggers spawn guides, active traps flag relocation, and accel pads start a
 * one-second boost. While relocate is set, Update does nothing.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    /// <summary>
    /// Compared with the squared distance to the cursor, so movement stops within 0.1 units instead
    /// of jittering.
    /// </summary>
    private const float epsilon = 0.01f;

    public Vector3 direction;       // mover direction
    public float speed = 3f;        // mover speed
    public Material bloomNoise;     // shader for bloom

    public int haseat = 0;          // record number of eat goal

    public ParticleSystem eatEffect;
    
    /// <summary>
    /// Traps set this, and LevelManager clears it after repositioning the mover.
    /// </summary>
    public bool relocate;           // determine if need reset mover as soon as possible

    public bool isAccel;            // acceleration
    private float accelTimecount;   // time for acceleration
    
    // Sound References
    public AudioSource eat;
    public AudioSource trap;
    public AudioSource guide;
    public AudioSource accel;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!relocate)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 mousePoint = Input.mousePosition;
            // Uses the mover's own screen depth so the cursor maps to a world point in the mover's
            // plane.
            mousePoint.z = point.z;

            Vector3 destination = Camera.main.ScreenToWorldPoint(mousePoint);

            // During a boost the direction stays frozen, so the mover keeps its heading whatever
            // the cursor does.
            if (isAccel)
            {
                if ( accelTimecount <= 1 )
                {
                    // Speed falls linearly from 10 toward 3 over one second; at accelTimecount 0.5
                    // it is 10 - 3.5 = 6.5.
                    speed = 10f - 7.0f *accelTimecount;
                    accelTimecount += Time.deltaTime;
                }
                else
                {
                    speed = 3f;
                    isAccel = false;
                }
                
            }
            else
            {
                direction = destination - transform.position;
            }

            if (direction.sqrMagnitude > epsilon)
            {
                transform.position += speed * direction.normalized * Time.deltaTime;
            }

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            // Screen position as a fraction of the screen's width and height.
            bloomNoise.SetFloat("posx", screenPoint.x/Screen.width);
            bloomNoise.SetFloat("posy", screenPoint.y/Screen.height);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // eat goal
        if (collision.gameObject.tag == "goalPart")
        {
            eatEffect.gameObject.SetActive(true);
            eatEffect.Play();
            
            if (eat)
            {
                eat.Play();
            }
            // LevelManager compares this count with the level's goalsnum to advance.
            haseat++;

            Destroy(collision.gameObject);
        }
        // guide
        if (collision.gameObject.tag == "guide")
        {
            collision.GetComponent<Guidance>().guider();
            
            if (guide)
            {
                guide.Play();
            }
        }
        // trap, if trap is working then relocate mover
        if (collision.gameObject.tag == "trap" && collision.gameObject.GetComponent<Trap>().status == 1)
        {
            relocate = true;
            if (trap)
            {
                trap.Play();
            }
        }

        // acceleration
        if (collision.gameObject.tag == "accel" && !isAccel)
        {
            // The !isAccel check keeps an ongoing boost from restarting its timer.
            isAccel = true;
            accelTimecount = 0.0f;
            
            if (accel)
            {
                accel.Play();
            }
        }
    }
    
    // trap
    private void OnTriggerStay2D (Collider2D collision) {
        
        // Catches a trap that turns dangerous while the mover is already inside it; the sound
        // replays on every such frame.
        if (collision.gameObject.tag == "trap" && collision.gameObject.GetComponent<Trap>().status == 1)
        {
            relocate = true;
            if (trap)
            {
                trap.Play();
            }
        }
    }
}
