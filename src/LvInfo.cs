/*
 * Holds the goal count LevelManager needs eaten before advancing to the next level.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LvInfo : MonoBehaviour
{
    public int goalsnum;
}
