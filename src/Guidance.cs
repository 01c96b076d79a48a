/*
 * Builds Guide objects from grouped guide points, then destroys its own object; Mover calls
 * guider() on contact. Each group's points go to a new Guide only if the matching goals slot still
 * holds a live object.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Guidance : MonoBehaviour
{
    public GameObject[] goals;
    public Vector3[] guideLines;
    public GameObject prefab;

    public void guider()
    {
        List<Vector2> targets = new List<Vector2>();
        int targetCounter = 0;

        for (int i = 0; i < guideLines.Length; i++)
        {
            // x is the group index and y,z a point; e.g. (0,1,2),(0,3,4),(1,5,6) yields groups
            // [(1,2),(3,4)] and [(5,6)].
            if (guideLines[i].x == targetCounter)
            {
                targets.Add(new Vector2(guideLines[i].y, guideLines[i].z));
            }
            else
            {
                if (goals[targetCounter])
                {
                    GameObject guide = Instantiate(prefab, this.transform);
                    // Reparenting keeps the guide alive after this object is destroyed.
                    guide.transform.SetParent(this.transform.parent);
                    guide.GetComponent<Guide>().targets = targets.ToArray();
                    guide.GetComponent<Guide>().go = true;
                }
                targets.Clear();
                targets.Add(new Vector2(guideLines[i].y, guideLines[i].z));
                targetCounter++;
            }
        }

        if (goals[targetCounter])
        {
            GameObject guide = Instantiate(prefab, this.transform);
            guide.transform.SetParent(this.transform.parent);
            guide.GetComponent<Guide>().targets = targets.ToArray();
            guide.GetComponent<Guide>().go = true;
            targets.Clear();
        }

        Destroy(this.gameObject);

    }

}
