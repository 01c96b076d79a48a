/*
 * Drives the example's scene frame by frame and checks the game's rules through what its
 * components expose. Each test rebuilds the scene with Engine.Start, directly or through Play. It
 * then sets the cursor with Aim and keys with Press, and advances time with Run, RunUntil or
 * Engine.Step before asserting on GameScene's manager, mover and trap. Because Engine, Input and
 * Screen are static, the constructor restores the 1920x1080 screen that Aim's 108 pixels a unit
 * assume. The last two tests build minimal scenes of their own to check Trap and Guide alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stand-in keeps its scene in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    const float Frame = 1 / 60f;

    // The stand-in keeps the screen in statics too.
    public GameTests() => (Screen.width, Screen.height) = (1920, 1080);

    static LevelManager Manager => GameScene.manager;
    static Mover Player => GameScene.mover;

    static void Run(float seconds)
    {
        // Seconds are rounded to whole frames: Run(0.5f) steps 30 frames and Run(2 * Frame) steps
        // two.
        for (int n = (int)MathF.Round(seconds / Frame); n > 0; n--) Engine.Step(Frame);
    }

    static void RunUntil(Func<bool> condition)
    {
        // The condition is checked before each step, so one that already holds costs no frame;
        // 1200 frames of 1/60 s make the 20 s limit.
        for (int n = 0; !condition(); n++)
        {
            Assert.True(n < 1200, "not reached within 20 s");
            Engine.Step(Frame);
        }
    }

    static void Press(KeyCode key)
    {
        Input.keysDown.Add(key);
        Engine.Step(Frame);
    }

    // The cursor on a world point: 108 screen pixels a unit, the origin at the screen's centre.
    static void Aim(float x, float y) => Input.mousePosition = new Vector3(960 + 108 * x, 540 + 108 * y, 0);

    static void Near(float x, float y, Vector3 actual, float within = 0.1f)
    {
        Assert.InRange(actual.x, x - within, x + within);
        Assert.InRange(actual.y, y - within, y + within);
    }

    // The example's scene, in play at level 0 with the cursor on the player's start.
    static void Play()
    {
        Aim(-6, 0);
        Engine.Start(GameScene.Build);
        Press(KeyCode.Space);
        // One second covers the cover transition, which the first test sees reach levelStatus 1 at
        // a cover time of 0.8.
        Run(1);
        Assert.Equal(1, Manager.levelStatus);
    }

    /// <summary>
    /// Child 0 of each level is its start, so the goals are child 1 and, on level 0, also child 2.
    /// </summary>
    static GameObject Goal(int level, int child) => Manager.levels[level].transform.GetChild(child).gameObject;

    [Fact]
    public void SpaceStartsLevelZeroAfterTheCoverTransition()
    {
        Aim(0, 0);
        Engine.Start(GameScene.Build);
        Run(0.5f);
        Assert.Equal(-2, Manager.levelStatus);
        Near(-6, 0, Player.transform.position, 0);
        // Moved by hand so that the start of play can be seen putting it back at (-6, 0).
        Player.transform.position = new Vector3(2, 2, 0);

        Press(KeyCode.Space);
        Assert.Equal(-1, Manager.levelStatus);
        // eatEffect is the player's child 0 and body its child 1; the trail is body's only child.
        var trail = Player.transform.GetChild(1).GetChild(0).GetComponent<TrailRenderer>();
        Run(2 * Frame);
        Assert.Equal(0, Manager.levelStatus);
        Assert.False(trail.enabled);
        Assert.True(Manager.cover.GetFloat("time") > 0);

        RunUntil(() => trail.enabled);
        Assert.InRange(Manager.cover.GetFloat("time"), 0.2f, 0.2f + Frame);
        Near(-6, 0, Player.transform.position, 0);
        RunUntil(() => Manager.levelStatus == 1);
        Assert.InRange(Manager.cover.GetFloat("time"), 0.8f, 0.8f + Frame);
        Assert.False(Player.relocate);
    }

    [Fact]
    public void PlayerFollowsTheCursorAtItsSpeedAndStopsAtIt()
    {
        Play();
        Aim(-6, -2);
        Engine.Step(Frame);
        // Speed 3 over one frame moves the player 3 / 60 = 0.05 units straight down.
        Near(-6, -3 * Frame, Player.transform.position, 0.001f);

        Run(1);
        var at = Player.transform.position;
        Assert.True((at - new Vector3(-6, -2, 0)).sqrMagnitude <= 0.01f);
        Run(0.5f);
        Assert.Equal(at, Player.transform.position);
        // posx is the player's screen x over the width: at x = -6 it is (960 - 648) / 1920 =
        // 0.1625.
        Assert.Equal((960 + 108 * at.x) / 1920, Player.bloomNoise.GetFloat("posx"), 4);
        Assert.Equal((540 + 108 * at.y) / 1080, Player.bloomNoise.GetFloat("posy"), 4);

        // At 1280x720 the player's place on the screen, as a fraction, is the same.
        (Screen.width, Screen.height) = (1280, 720);
        // At 720 pixels high there are 72 pixels a unit around (640, 360), so this is the same
        // world point and the player stays put.
        Input.mousePosition = new Vector3(640 + 72 * at.x, 360 + 72 * at.y, 0);
        Engine.Step(Frame);
        Assert.Equal(at, Player.transform.position);
        Assert.Equal((960 + 108 * at.x) / 1920, Player.bloomNoise.GetFloat("posx"), 4);
        Assert.Equal((540 + 108 * at.y) / 1080, Player.bloomNoise.GetFloat("posy"), 4);
    }

    [Fact]
    public void EatingLevelZerosGoalsMovesPlayToLevelOnesStart()
    {
        Play();
        var goal = Goal(0, 1);
        Aim(-4, 3);
        RunUntil(() => Player.haseat == 1);
        Assert.False(goal);
        Run(0.5f);
        Assert.Equal(1, Player.haseat);
        Assert.Equal(1, Manager.levelStatus);

        Aim(-4, -3);
        // The second goal starts the transition, and the current start becomes level 1's at (0,
        // -4).
        RunUntil(() => Manager.levelStatus == 0);
        Assert.Equal(0, Player.haseat);
        Near(0, -4, Manager.startPosCurrentLevel, 0);
        RunUntil(() => Manager.levelStatus == 1);
        Near(0, -4, Player.transform.position, 0);
    }

    [Fact]
    public void TrapCyclesAndSendsThePlayerBackOnlyWhileDangerous()
    {
        Aim(-8, 0);
        Engine.Start(GameScene.Build);
        var trap = GameScene.trap;
        var side = trap.transform.GetChild(0).GetComponent<ParticleSystem>();
        // Phase 0 still holds after the first frame; then danger (1) shows the side particles
        // playing and safe (2) shows them stopped.
        Engine.Step(Frame);
        Assert.Equal(0, trap.status);
        RunUntil(() => trap.status == 1);
        Assert.True(side.isPlaying);
        RunUntil(() => trap.status == 2);
        Assert.False(side.isPlaying);
        RunUntil(() => trap.status == 1);

        // Play starts late in this danger phase; the player reaches the trap while it is safe.
        Press(KeyCode.Space);
        RunUntil(() => Manager.levelStatus == 1);
        // 0.64 is (0.3 + 0.5) squared, the distance at which the player's and the trap's colliders
        // start to touch.
        RunUntil(() => (Player.transform.position - trap.transform.position).sqrMagnitude < 0.64f);
        Assert.Equal(2, trap.status);
        Run(0.3f);
        Assert.False(Player.relocate);

        RunUntil(() => trap.status == 1);
        // Still overlapping, the pair gets OnTriggerStay2D every frame, so one frame into danger
        // is enough for the player to be sent back.
        Engine.Step(Frame);
        Assert.True(Player.relocate);
        RunUntil(() => Manager.levelStatus == 0);
        RunUntil(() => Manager.levelStatus == 1);
        Near(-6, 0, Player.transform.position, 0);
    }

    [Fact]
    public void BoostPadSpeedsThePlayerAlongItsTravelAndTurnsToFaceIt()
    {
        Play();
        var pad = GameObject.Find("accel").transform;
        Aim(0, 0);
        Engine.Step(Frame);
        // With the cursor at (0, 0), the player's path from (-6, 0) crosses the pad at (-2, 0).
        Assert.Equal(0, pad.localEulerAngles.z);

        RunUntil(() => Player.isAccel);
        Engine.Step(Frame);
        Assert.Equal(10, Player.speed);
        Assert.Equal(-90, pad.localEulerAngles.z, 3);
        var direction = Player.direction;

        Aim(-6, 0);
        // The cursor moves behind the player, yet the boosted direction is kept while the speed
        // falls from 10 back to 3.
        Run(0.5f);
        Assert.InRange(Player.speed, 6.3f, 6.7f);
        Assert.Equal(direction, Player.direction);
        Run(0.6f);
        Assert.Equal(3, Player.speed);
        Assert.False(Player.isAccel);
    }

    [Fact]
    public void GuideTriggerSendsAGuideToEachUneatenGoalAndDisappears()
    {
        Play();
        Aim(-4, 3);
        RunUntil(() => Player.haseat == 1);
        Aim(-6, 3);
        // Find gives null once the guidance object is gone, and the bool conversion of null is
        // false.
        RunUntil(() => !GameObject.Find("guidance"));
        Assert.Equal(1, GameScene.Guides());

        // Instantiate appends the copy to Engine.objects and the prefab has no children, so the
        // new guide is last.
        var guide = Engine.objects[^1].GetComponent<Guide>();
        Run(2.2f);
        // From (-6, 3), the path runs right 2 to (-4, 3) and then down toward the uneaten goal at
        // (-4, -3).
        Near(-4, 2.8f, guide.transform.position);
        RunUntil(() => !guide);
        // A destroyed object's transform can still be read, giving the guide's final place on the
        // goal.
        Near(-4, -3, guide.transform.position);
        Assert.Equal(0, GameScene.Guides());
    }

    [Fact]
    public void OnlyTheLastLevelRestartsOnROrQuitsOnEscape()
    {
        Play();
        var mover = Player;
        Press(KeyCode.R);
        Press(KeyCode.Escape);
        // On level 0 neither key acts: the mover is the same object and no quit is flagged.
        Assert.Same(mover, GameScene.mover);
        Assert.False(Application.quitRequested);

        var goals = new List<GameObject> { Goal(0, 1), Goal(0, 2) };
        // The list holds two goals on level 0 and one on each of levels 1 to 9, eaten in that
        // order.
        for (int level = 1; level < 10; level++) goals.Add(Goal(level, 1));
        foreach (var goal in goals)
        {
            var at = goal.transform.position;
            Aim(at.x, at.y);
            RunUntil(() => !goal);
        }
        RunUntil(() => Manager.levelStatus == 0);
        RunUntil(() => Manager.levelStatus == 1);
        Near(4, 0, Manager.startPosCurrentLevel, 0);

        Press(KeyCode.Escape);
        Assert.True(Application.quitRequested);
        Press(KeyCode.R);
        // R reloads at the end of the frame, and Build makes a new mover.
        Assert.NotSame(mover, GameScene.mover);
        Engine.Step(Frame);
        Assert.Equal(-2, Manager.levelStatus);
    }

    [Theory]
    [InlineData(0f, 1f)]
    [InlineData(1f, 0.1f)]
    public void TrapTimerStaysStillAtOrBelowItsThresholds(float dangerTime, float safeTime)
    {
        Trap trap = null;
        Engine.Start(() =>
        {
            new GameObject("player");
            var o = new GameObject("trap");
            foreach (var name in new[] { "side1", "side2" })
            {
                var side = new GameObject(name);
                side.transform.SetParent(o.transform);
                side.AddComponent<ParticleSystem>();
            }
            trap = o.AddComponent<Trap>();
            (trap.dangerTime, trap.safeTime) = (dangerTime, safeTime);
        });
        // Across these 120 frames, with either pair of times, the status never leaves 0.
        Run(2);
        Assert.Equal(0, trap.status);
    }

    [Fact]
    public void GuideStepsByItsDirectionCodesThenIsDestroyed()
    {
        Guide guide = null;
        Engine.Start(() =>
        {
            guide = new GameObject("guide").AddComponent<Guide>();
            // up 1, right 0.5, down 0.25, left 1, then an unknown code keeps going left 0.5
            guide.targets = new[] { new Vector2(0, 1), new Vector2(3, 0.5f), new Vector2(1, 0.25f), new Vector2(2, 1), new Vector2(7, 0.5f) };
            guide.go = true;
        });
        RunUntil(() => !guide);
        // Traced from (0, 0): up 1 to (0, 1), right 0.5 to (0.5, 1), down 0.25 to (0.5, 0.75),
        // left 1 to (-0.5, 0.75), then left 0.5 to (-1, 0.75).
        Near(-1, 0.75f, guide.transform.position);
    }
}
