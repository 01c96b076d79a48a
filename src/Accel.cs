/*
 * Rotates this object about z to match the player's movement direction whenever the player is
 * within squared distance 8, reading that direction from the player's Mover each frame.
 */
using UnityEngine;

public class Accel : MonoBehaviour
{
    public Transform mover;
    // Start is called before the first frame update
    void Start()
    {
        mover = GameObject.Find("player").transform;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 dist = new Vector2(mover.position.x - transform.position.x, mover.position.y - transform.position.y);
        Vector2 direc = mover.GetComponent<Mover>().direction.normalized;

        float dist_pow = dist.SqrMagnitude();
        float dot = direc.y;

        if (dist_pow < 8)
        {
            // Angle from the up axis; direction (1,0) gives acos(0) = 90, which is negated below
            // to -90.
            float rotateAngle = Mathf.Acos(dot)*Mathf.Rad2Deg;
            if (direc.x >= 0)
            {
                rotateAngle = -rotateAngle;
            }
            transform.localEulerAngles = new Vector3(0, 0, rotateAngle);

        }
    }
}
