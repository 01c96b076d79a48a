using UnityEngine;

/// <summary>
/// Runs in the editor too. Needs particle systems on the first two children and an object named
/// "player".
/// </summary>
[ExecuteInEditMode]
public class Trap : MonoBehaviour
{
    public float startTime;
    public float dangerTime;
    public float safeTime;
    
    private ParticleSystem side1;
    private ParticleSystem side2;

    private float timecount;  // counting time
    /// <summary>
    /// 0 is a one-time start delay, then it alternates 1 (danger) and 2 (safe). Only 1 resets the
    /// player.
    /// </summary>
    public int status;      // state of this thing, 0=safe, 1=danger
    private Transform mover;

    // Start is called before the first frame update
    void Start()
    {
        // either status is safe
        side1 = transform.GetChild(0).GetComponent<ParticleSystem>();
        side2 = transform.GetChild(1).GetComponent<ParticleSystem>();
        side1.Stop();
        side2.Stop();

        mover = GameObject.Find("player").transform;
    }

    // Update is called once per frame
    void Update()
    {
        // With dangerTime at or below 0.1 or safeTime at or below 0.2, the timer never runs and
        // the trap keeps its current status.
        if (dangerTime > 0.1 && safeTime > 0.2)
        {
            timecount += Time.deltaTime;
            switch (status)
            {
                // signal star, count time to danger
                case 0:
                    // startTime offsets the first danger phase, so traps sharing the same timings
                    // can fire out of step.
                    if (timecount >= startTime)
                    {
                        status = 1;
                        side1.Play();
                        side2.Play();
                        
                        timecount = 0.0f;
                    }
                    break;
                
                // during danger, count time to safe
                case 1:
                    if (timecount >= dangerTime)
                    {
                        status = 2;
                        side1.Stop();
                        side2.Stop();
                        
                        timecount = 0.0f;
                    }
                    break;
                
                // during safe, count time to danger
                case 2:
                    if (timecount >= safeTime)
                    {
                        status = 1;
                        side1.Play();
                        side2.Play();
                        
                        timecount = 0.0f;
                    }
                    break;
               
            }
        }
    }
}
