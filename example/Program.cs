// The Unity host's part: builds the game's scene in code, feeds the mouse and keyboard from typed
// commands (mouse X Y, key Space|R|Escape, wait S) and runs frames of 1/60 s on the stand-in.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using static System.FormattableString;

// Builds the example scene once, then runs it from standard input. Each command may set
// Input.mousePosition or add a key to Input.keysDown, and it fixes how many 1/60 s frames to step.
// After those frames, one state line is printed from the components GameScene keeps in its
// statics. A mouse command steps no frame, and an unknown or blank line prints only the usage. The
// loop stops at the end of input or once a quit has been requested.
const float frame = 1 / 60f;
float time = 0;
Engine.Start(GameScene.Build);
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
    // Several spaces count as one separator, and a blank line gives no words, so FirstOrDefault is
    // null and falls through to the usage.
    var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    int frames = 0;
    switch (word.FirstOrDefault())
    {
        case "mouse":
            // These are screen pixels read with the invariant culture; at 1920x1080, mouse 960 540
            // points at the world origin.
            Input.mousePosition = new Vector3(Number(word[1]), Number(word[2]), 0);
            break;
        case "key":
            // Enum.Parse is case-sensitive here, so the key must be written as in KeyCode.
            Input.keysDown.Add(Enum.Parse<KeyCode>(word[1]));
            // Step clears keysDown after each frame, so the key is seen by exactly one frame.
            frames = 1;
            break;
        case "wait":
            // For example, wait 0.5 gives 30 frames, wait 0.01 rounds 0.6 up to 1, and wait 0.005
            // rounds 0.3 down to 0.
            frames = (int)MathF.Round(Number(word[1]) / frame);
            break;
        default:
            Console.WriteLine("commands: mouse X Y, key Space|R|Escape, wait S");
            continue;
    }
    // Checked every frame so that none runs after the frame in which a quit was requested.
    for (; frames > 0 && !Application.quitRequested; frames--)
    {
        Engine.Step(frame);
        time += frame;
    }
    // Read afresh because a reload reruns GameScene.Build, which replaces these objects.
    var manager = GameScene.manager;
    var mover = GameScene.mover;
    Console.WriteLine(Invariant($"time {time:0.00} levelStatus {manager.levelStatus} start {Point(manager.startPosCurrentLevel)} player {Point(mover.transform.position)} haseat {mover.haseat} relocate {mover.relocate} speed {mover.speed:0.00} trap {GameScene.trap.status} guides {GameScene.Guides()} cover {manager.cover.GetFloat("time"):0.00} posx {mover.bloomNoise.GetFloat("posx"):0.000} posy {mover.bloomNoise.GetFloat("posy"):0.000}"));
}
if (Application.quitRequested) Console.WriteLine("quit");

static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
static string Point(Vector3 v) => Invariant($"({v.x:0.00}, {v.y:0.00})");

// The scene, in world units (1 unit = 108 screen pixels, the origin at the screen's centre).
public static class GameScene
{
    public static LevelManager manager;
    public static Mover mover;
    public static Trap trap;

    /// <summary>
    /// Destroyed guides have already left Engine.objects, so only live guides whose go flag is set
    /// are counted.
    /// </summary>
    public static int Guides() => Engine.objects.Count(o => o.GetComponent<Guide>() is Guide g && g.go);

    static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        // Parenting first makes x and y world coordinates: body, made at (-6, 0) under the player
        // at (-6, 0), gets local position (0, 0).
        o.transform.SetParent(parent);
        o.transform.position = new Vector3(x, y, 0);
        return o;
    }

    static GameObject Touchable(string name, float x, float y, Transform parent, string tag, float radius)
    {
        var o = Make(name, x, y, parent, tag);
        o.AddComponent<Collider2D>().radius = radius;
        return o;
    }

    public static void Build()
    {
        var camera = Make("camera", 0, 0, null, "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        // On a screen 1080 pixels high, size 5 gives 1080 / 10 = 108 pixels a unit.
        camera.AddComponent<Camera>().orthographicSize = 5;

        var player = Touchable("player", -6, 0, null, "Untagged", 0.3f);
        mover = player.AddComponent<Mover>();
        mover.speed = 3;
        mover.relocate = true;  // held until the first level starts
        mover.bloomNoise = new Material();
        mover.eat = player.AddComponent<AudioSource>();
        mover.trap = player.AddComponent<AudioSource>();
        mover.guide = player.AddComponent<AudioSource>();
        mover.accel = player.AddComponent<AudioSource>();
        // Child order matters: eatEffect is the player's child 0 and body its child 1, and the
        // tests find the trail as body's child 0.
        var effect = Make("eatEffect", -6, 0, player.transform);
        mover.eatEffect = effect.AddComponent<ParticleSystem>();
        effect.SetActive(false);
        var body = Make("body", -6, 0, player.transform);
        Make("trail", -6, 0, body.transform).AddComponent<TrailRenderer>();

        manager = Make("levelManager", 0, 0).AddComponent<LevelManager>();
        manager.cover = new Material();
        manager.mover = mover;
        // Level 0 starts at (-6, 0); level k from 1 to 9 runs from (k - 1, -4) up to its goal at
        // (k - 1, 4); level 10 starts at (4, 0) and has no goal.
        for (int k = 0; k < 11; k++)
        {
            var level = Make("level" + k, 0, 0);
            level.AddComponent<LvInfo>().goalsnum = k == 0 ? 2 : 1;
            manager.levels[k] = level;
            // Made first, the start is child 0 of its level and the goal child 1, which are the
            // indexes the tests use.
            Make("start", k == 0 ? -6 : k < 10 ? k - 1 : 4, k == 0 || k == 10 ? 0 : -4, level.transform);
            if (k > 0 && k < 10) Touchable("goal", k - 1, 4, level.transform, "goalPart", 0.3f);
        }

        var level0 = manager.levels[0].transform;
        var goals = new[]
        {
            Touchable("goal", -4, 3, level0, "goalPart", 0.3f),
            Touchable("goal", -4, -3, level0, "goalPart", 0.3f),
        };

        // With the player's radius of 0.3, the trap touches it when their centres are within 0.8
        // units.
        var trapObject = Touchable("trap", -8, 0, level0, "trap", 0.5f);
        Make("side1", -8, 0.5f, trapObject.transform).AddComponent<ParticleSystem>();
        Make("side2", -8, -0.5f, trapObject.transform).AddComponent<ParticleSystem>();
        trap = trapObject.AddComponent<Trap>();
        trap.startTime = 1;
        trap.dangerTime = 1;
        trap.safeTime = 1;

        // Paths from (-6, 3): right 2 to goal 0; right 2 and down 6 to goal 1.
        var guidance = Touchable("guidance", -6, 3, level0, "guide", 0.5f).AddComponent<Guidance>();
        guidance.goals = goals;
        guidance.guideLines = new[] { new Vector3(0, 3, 2), new Vector3(1, 3, 2), new Vector3(1, 1, 6) };
        guidance.prefab = Make("guidePrefab", 0, 0);
        guidance.prefab.AddComponent<Guide>();

        Touchable("accel", -2, 0, level0, "accel", 0.5f).AddComponent<Accel>();
    }
}
