using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{    
    public int levelStatus;         // -2 = stop, -1 = next level, 0 = reload level, 1 = play level
    public Material cover;          // shader used for smooth transaction
    public int eats;                // record eat goal number

    public GameObject[] levels = new GameObject[11];    // level predefined

    public Mover mover;             // mover
    public Vector3 startPosCurrentLevel;

    private int currentLevel;       // current level
    private float staytimecount;    // counter for staying time
    private bool resetTrig = false; // check if reset once

    // Start is called before the first frame update
    void Start()
    {
        levelStatus = -2;
    }

    // Update is called once per frame
    void Update()
    {
        // Flow is -2 (wait for Space), then -1 (read start), then 0 (transition), then 1 (play).
        // From play, a trap goes back to 0 and a finished level goes to -1.
        switch (levelStatus)
        {
            case -2:                // stop
                // Keeping relocate set also stops Mover from following the cursor while waiting.
                mover.relocate = true;
                if (Input.GetKeyDown(KeyCode.Space)) 
                {
                    levelStatus = -1;
                }
                break;
                
            case -1:
                // The first child of each level object marks where the player starts.
                startPosCurrentLevel = levels[currentLevel].transform.GetChild(0).position;
                levelStatus = 0;
                break;
            
            case 0:     // reload level       
                // stop mover
                if (staytimecount < 0.01)
                {
                    mover.transform.GetChild(1).GetChild(0).GetComponent<TrailRenderer>().enabled = false;
                    mover.transform.GetChild(1).gameObject.SetActive(false);
                }
                
                // smooth transaction
                staytimecount += Time.deltaTime;
                // Timeline: before 0.2 s the trail and visuals are hidden, at 0.2 s the player is
                // moved, and at 0.8 s play resumes.
                cover.SetFloat("time", staytimecount);
                // screen transaction finished, reset mover, start playing
                if (staytimecount >= 0.2 && !resetTrig) 
                {
                    mover.transform.position = startPosCurrentLevel;
                    // resetTrig stops the teleport and re-enable from repeating on every frame
                    // between 0.2 and 0.8 s.
                    resetTrig = true;
                    mover.transform.GetChild(1).GetChild(0).GetComponent<TrailRenderer>().enabled = true;
                    mover.transform.GetChild(1).gameObject.SetActive(true);
                }
                // screen transaction finished, re-play
                if (staytimecount >= 0.8)
                {
                    staytimecount = 0.0f;
                    levelStatus = 1;
                    // Cleared only here, so the player cannot move until the transition ends.
                    mover.relocate = false;
                }   
                break;

           case 1:      // playing
                // Press R to reload the whole game (only in last level)
                if ( Input.GetKeyDown(KeyCode.R) && currentLevel == 10 )
                {
                    SceneManager.LoadScene(0); //restart
                }
                // Press ESC to quit game (only in last level)
                if (Input.GetKeyDown(KeyCode.Escape) && currentLevel == 10)
                {
                    Application.Quit();
                }
                
                // reload level if mover hit the border
                if (mover.relocate)
                {
                    // resetTrig must be cleared or the next transition would skip the teleport.
                    resetTrig = false;
                    levelStatus = 0;
                }

                // eats goal enough, prepare for next level
                if ( mover.haseat >= levels[currentLevel].GetComponent<LvInfo>().goalsnum )
                {
                    resetTrig = false;
                    mover.haseat = 0;
                    mover.relocate = true;
                    levelStatus = -1;
                    staytimecount = 0;
                    currentLevel++;

                }
                break;
        }
    }
}
