// The host, standing in for Unity's scenes and player: it builds MainMenu and Main and runs frames on typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Each simulated frame advances the clock by this much, so "wait 0.5" becomes Math.Round(0.5 /
    /// (1/60)) = 30 frames.
    /// </summary>
    private const float FrameTime = 1 / 60f;
    /// <summary>
    /// Maps a button name to the panel that must be active for a click to count and to the handler
    /// to call. Each scene builder replaces the whole map, so only the current scene's buttons can
    /// be clicked.
    /// </summary>
    private static Dictionary<string, (GameObject Panel, Action OnClick)> s_Buttons;
    /// <summary>
    /// Builds the status line for the current scene. The builder sets it as a closure over that
    /// scene's objects.
    /// </summary>
    private static Func<string> s_Status;

    public static void Main()
    {
        Start();
        string line;
        // HasQuit is checked before each read, so no line after the command that quit is read.
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static void Start()
    {
        // Clears the managers' static instances. Engine.Reset takes every object out of the scene,
        // kept ones included. Together they let Start be called again to begin from an empty
        // world.
        MenuManager.instance = null;
        ScoreManager.instance = null;
        Engine.Reset();
        // "Main" picks BuildMain and any other name picks BuildMainMenu; the trailing call runs
        // the chosen builder.
        SceneManager.Builder = sceneName => (sceneName == "Main" ? (Action)BuildMain : BuildMainMenu)();
        // Builds the menu at once, which also fills s_Buttons and s_Status, so Run needs Start
        // first. The new behaviours get Awake and Start on the first frame that Run executes.
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Applies one command, runs its frames and returns the status. A malformed command returns the
    /// usage text without running a frame, and gizmos reports lines without advancing time.
    /// </summary>
    public static string Run(string command)
    {
        int frames = 1;
        switch (command.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // An unknown name, or a button whose panel is hidden, fails the guard and falls
            // through to the usage text.
            case ["click", string name] when s_Buttons.TryGetValue(name, out var button) && button.Panel.activeSelf:
                button.OnClick();
                break;
            case ["press", string button]:
                // GetButtonDown sees the press only during the following frame, because RunFrame
                // clears pressed buttons at its end.
                Input.PressButton(button);
                break;
            case ["axis", string axis, string text] when float.TryParse(text, CultureInfo.InvariantCulture, out float value):
                Input.SetAxis(axis, value);
                break;
            case ["wait", string text] when float.TryParse(text, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0:
                // For example, wait 4.9 gives 294 frames and wait 0.02 gives Math.Round(1.2) = 1.
                // Wait 0 runs no frame and only reports; every other accepted command runs one
                // frame.
                frames = (int)Math.Round(seconds / FrameTime);
                break;
            case ["gizmos"]:
                Gizmos.Lines.Clear();
                // Distinct sends the message once per object even when it holds several
                // behaviours, since SendMessage already reaches all of them. Objects that are not
                // live are skipped.
                foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(behaviour => behaviour.gameObject).Distinct())
                {
                    gameObject.SendMessage("OnDrawGizmos");
                }
                return string.Join("\n", Gizmos.Lines.Select(line => $"{line.Color} {line.From} to {line.To}"));
            default:
                return "usage: click BUTTON, press BUTTON, axis NAME VALUE, wait SECONDS or gizmos";
        }
        for (int i = 0; i < frames; ++i)
        {
            Engine.RunFrame(FrameTime);
        }
        return s_Status();
    }

    private static void BuildMainMenu()
    {
        GameObject mainMenu = Make("MainMenu");
        GameObject leaderBoard = Make("LeaderBoard");
        GameObject scrollView = Make("ScrollView", leaderBoard.transform);
        GameObject tutorial = Make("TutorialImage");
        // Both panels start hidden, so BackLeaderBoard clicks are refused until LeaderBoard has
        // been clicked.
        leaderBoard.SetActive(false);
        tutorial.SetActive(false);
        // Row template. AsPrefab below takes it out of the scene, so only its copies are live.
        GameObject item = Make("LeaderBoardItem");
        item.AddComponent<Text>();

        GameObject managers = Make("Managers");
        managers.AddComponent<AudioSource>();
        // Set writes private fields by name through reflection; each name must exist on the
        // component's type or a base type.
        MenuManager menu = Set(managers.AddComponent<MenuManager>(), ("m_LeaderBoardMenu", leaderBoard), ("m_MainMenu", mainMenu), ("m_TutorialImage", tutorial));
        Set(managers.AddComponent<ScoreManager>(), ("m_LeaderBoardScrollView", scrollView.transform), ("m_LeaderBoardItemPrefab", item.AsPrefab()));

        s_Buttons = new()
        {
            ["Play"] = (mainMenu, menu.OnPlayButtonClicked),
            ["LeaderBoard"] = (mainMenu, menu.OnDisplayLeaderBoardButtonClicked),
            ["BackLeaderBoard"] = (leaderBoard, menu.OnBackLeaderBoardButtonClicked),
            ["Quit"] = (mainMenu, menu.OnQuitGameButtonClicked),
        };
        // Scores are read from the Text components under the scroll view. The stub's
        // GetComponentsInChildren does not skip inactive objects, so scores are listed even while
        // the leaderboard is hidden.
        s_Status = () => $"MainMenu: main menu {Shown(mainMenu)}, leaderboard {Shown(leaderBoard)}, tutorial {Shown(tutorial)}, scores ["
            + string.Join(", ", scrollView.GetComponentsInChildren<Text>().Select(text => text.text)) + "]";
    }

    private static void BuildMain()
    {
        // One material per OctopusColor name, in enum order. The player starts with the first, and
        // waves get the same array.
        Material[] colours = Enum.GetNames<PlayerController.OctopusColor>().Select(colour => new Material { name = colour }).ToArray();
        GameManager gameManager = Make("GameManager").AddComponent<GameManager>();
        // Movement is boxed to x from -8 to 2 and z from -3 to 3. The Killer at x = -12 lies past
        // the left bound.
        Transform left = Bound("LeftBound", new Vector3(-8, 0, 0), false);
        Transform right = Bound("RightBound", new Vector3(2, 0, 0), false);
        Transform up = Bound("UpBound", new Vector3(0, 0, 3), true);
        Transform down = Bound("DownBound", new Vector3(0, 0, -3), true);
        Transform killer = Make("Killer", null, new Vector3(-12, 0, 0)).transform;
        Text scoreLabel = Make("ScoreLabel").AddComponent<Text>();
        GameObject gameOver = Make("GameOver");
        gameOver.SetActive(false);
        for (int i = 1; i <= 10; ++i)
        {
            Make("life" + i);
        }
        GameObject music = Make("MainMusic");
        music.tag = "MainMusic";
        music.AddComponent<AudioSource>().Play();

        GameObject player = Make("Player", null, new Vector3(-6, 0.5f, 0));
        player.tag = "Player";
        player.AddComponent<AudioSource>();
        player.AddComponent<Collider>();
        // Through the stub Animator's event map, triggering Attack immediately sends HitEnemies to
        // the model, and triggering Change sends ChangeFinished.
        GameObject model = Model(player, ("Attack", "HitEnemies"), ("Change", "ChangeFinished"));
        SkinnedMeshRenderer octopus = model.AddComponent<SkinnedMeshRenderer>();
        octopus.material = colours[0];
        Set(player.AddComponent<PlayerController>(), ("m_CurrentScoreLabel", scoreLabel), ("m_GameOver", gameOver),
            ("m_SeaEnemyHitPlayerSounds", Clips("SeaEnemyHit")), ("m_WaveHitPlayerSounds", Clips("WaveHit")),
            ("m_PlayerShootSounds", Clips("Shoot")), ("m_PlayerDeathSound", Clips("Death")[0]), ("m_OctopusMaterials", colours),
            ("m_OctopusRenderer", octopus), ("m_MovingParticles", Make("MovingParticles", player.transform)));
        Set(player.AddComponent<LockedMovementsController>(), ("m_LeftMovementBound", left), ("m_RightMovementBound", right),
            ("m_UpMovementBound", up), ("m_DownMovementBound", down), ("m_MovementSpeed", 5f));

        // The sea enemy is a unit cube. The wave is 10 deep along z, more than the 6 between the
        // up and down bounds. Children are added before AsPrefab, because Leave removes only the
        // children present at that moment.
        GameObject seaEnemy = EnemyPrefab<SeaEnemy>(new Vector3(1, 1, 1));
        Model(seaEnemy, ("Dead", "EnemyDead"));
        GameObject impact = Make("Impact", seaEnemy.transform);
        impact.tag = "Impact";
        impact.AddComponent<ParticleSystem>();
        Set(Make("EnemySpawn", null, new Vector3(10, 0, 0)).AddComponent<EnemySpawn>(), ("m_SeaEnemyPrefab", seaEnemy.AsPrefab()),
            ("m_Killer", killer), ("m_UpBound", up), ("m_DownBound", down));

        GameObject wave = EnemyPrefab<Wave>(new Vector3(1, 1, 10));
        Set(wave.GetComponent<Wave>(), ("m_WaveMaterials", colours));
        Make("WaveMesh", wave.transform).AddComponent<MeshRenderer>();
        Set(Make("WaveSpawner", null, new Vector3(10, 0.5f, 0)).AddComponent<WaveSpawner>(), ("m_WavePrefab", wave.AsPrefab()), ("m_WaveKiller", killer));

        GameObject sea = Make("Sea");
        sea.AddComponent<MeshRenderer>().material = new Material { name = "Sea" };
        sea.AddComponent<ScrollingPlane>();

        s_Buttons = new() { ["GameOverBack"] = (gameOver, gameManager.OnGameOverBackButtonClicked) };
        // Each enemy shows its name, position and first MeshRenderer's material. Sea enemies have
        // none, so that part is empty and Trim drops the trailing space.
        s_Status = () => $"Main: {scoreLabel.text}, lives {Lives()}, "
            + $"player {player.transform.position} {octopus.material.name}, enemies ["
            + string.Join(", ", GameObject.FindGameObjectsWithTag("Enemy").Select(enemy => $"{enemy.name} {enemy.transform.position} {enemy.GetComponentInChildren<MeshRenderer>()?.material?.name}".Trim()))
            + $"], game over {Shown(gameOver)}";
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.transform.position = position;
        return gameObject;
    }

    /// <summary>
    /// Walks from the component's type up through its base types, because a private field is found
    /// only on the type that declares it. A name found nowhere throws once the walk passes object,
    /// and a value of the wrong type makes SetValue throw.
    /// </summary>
    private static T Set<T>(T component, params (string Field, object Value)[] fields)
    {
        foreach ((string Field, object Value) field in fields)
        {
            FieldInfo info = null;
            for (Type type = component.GetType(); info == null; type = type.BaseType)
            {
                info = type.GetField(field.Field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            info.SetValue(component, field.Value);
        }
        return component;
    }

    private static AudioClip[] Clips(string name) => new[] { new AudioClip { name = name } };

    /// <summary>
    /// Find sees only live objects, so a destroyed or deactivated icon no longer counts; the result
    /// ranges from 0 to 10.
    /// </summary>
    public static int Lives() => Enumerable.Range(1, 10).Count(i => GameObject.Find("life" + i) != null);

    private static string Shown(GameObject panel) => panel.activeSelf ? "shown" : "hidden";

    private static Transform Bound(string name, Vector3 position, bool isHorizontal) =>
        Set(Make(name, null, position).AddComponent<MovementBound>(), ("m_IsHorizontal", isHorizontal)).transform;

    private static GameObject Model(GameObject owner, params (string Trigger, string Event)[] events)
    {
        GameObject model = Make("Model", owner.transform);
        model.AddComponent<Animator>().Events = events.ToDictionary(pair => pair.Trigger, pair => pair.Event);
        model.AddComponent<AnimationsEventsDispatcher>();
        return model;
    }

    /// <summary>
    /// AddComponent needs the new() constraint. Copies are named after the type, which is what the
    /// status line shows, and Set finds m_MoveSpeed on the type or a base type.
    /// </summary>
    private static GameObject EnemyPrefab<T>(Vector3 size) where T : Enemy, new()
    {
        GameObject enemy = Make(typeof(T).Name);
        enemy.tag = "Enemy";
        Set(enemy.AddComponent<T>(), ("m_MoveSpeed", 4f));
        enemy.AddComponent<Collider>().size = size;
        enemy.AddComponent<AudioSource>();
        return enemy;
    }
}
