/*
 * Moves the object along straight legs listed in targets, where x picks a direction and y a leg
 * length, advancing one leg at a time while go is set and destroying the object after the last.
 */
using UnityEngine;

public class Guide : MonoBehaviour
{

    public Vector2[] targets;
    int targetIndex;
    public float speed = 1;
    Vector3 dir;
    float distCount;
    [HideInInspector] public bool go;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(go){
            if(targetIndex < targets.Length)
            {
                // Codes 0 to 3 mean up, down, left and right; any other x keeps the previous leg's
                // direction.
                switch(targets[targetIndex].x){
                    case 0f:
                    dir = new Vector3(0,1f,0);
                    break;
                    case 1f:
                    dir = new Vector3(0,-1f,0);
                    break;
                    case 2f:
                    dir = new Vector3(-1f,0,0);
                    break;
                    case 3f:
                    dir = new Vector3(1f,0,0);
                    break;
                }
                transform.position += dir * speed * Time.deltaTime;
                distCount += speed * Time.deltaTime;
                // The overshoot past y is dropped when distCount resets, so each leg runs slightly
                // long.
                if(distCount > targets[targetIndex].y)
                {
                    targetIndex++;
                    distCount = 0;
                }

            }
            else
            Destroy(this.gameObject);
        }
    }
}
