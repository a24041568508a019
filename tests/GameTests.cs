/*
 * Drives the game through Game.Run commands and checks both the returned status lines and
 * components found in the live scene. Before every test, xUnit runs the constructor, which wipes
 * stored preferences, seeds Random with 7 and restarts at the main menu. This is needed because
 * engine, scene and manager state are static. Play reaches the Main scene, Until steps time in
 * short waits up to a cap, and Die repeats wave damage until the player is dead. Tests also call
 * game methods directly between commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Game.Start();
    }

    /// <summary>
    /// Aggregate throws away every status but the last; with no commands the result is an empty
    /// string.
    /// </summary>
    private static string Run(params string[] commands) => commands.Aggregate("", (_, command) => Game.Run(command));

    /// <summary>
    /// Each "wait 0.02" rounds to one frame, so the cap is 6000 frames, or 100 seconds of game
    /// time. If done never holds, the loop just stops and later assertions fail.
    /// </summary>
    private static void Until(Func<bool> done)
    {
        for (int i = 0; i < 6000 && !done(); ++i)
        {
            Game.Run("wait 0.02");
        }
    }

    private static PlayerController Play()
    {
        // Five seconds after Play the Main scene is loaded, as the first test pins down.
        Run("click Play", "wait 5");
        return Object.FindObjectOfType<PlayerController>();
    }

    private static void Die(PlayerController player)
    {
        // Damages every step and stops once the player is dead, so it keeps working when a hit is
        // ignored during invisibility.
        Until(() => { player.TakeDamage(PlayerController.EnemyAttackType.Wave); return player.IsDead; });
    }

    private static string[] Triggers(Component owner) => owner.GetComponentInChildren<Animator>().Triggers;

    private static string Clip(Component owner) => owner.GetComponent<AudioSource>().clip.name;

    private static string Label() => GameObject.Find("ScoreLabel").GetComponent<Text>().text;

    private static Material Sea() => GameObject.Find("Sea").GetComponent<MeshRenderer>().material;

    [Fact]
    public void PlayShowsTheTutorialThenLoadsMainFiveSecondsLater()
    {
        Run("click Play");
        Assert.True(GameObject.Find("Managers").GetComponent<AudioSource>().isPlaying);
        Assert.NotNull(GameObject.Find("TutorialImage"));
        // Clicking Play took one frame; 4.9 seconds adds 294 more, so the game is still on the
        // menu. The next 6 frames reach 300, or 5 seconds.
        Run("wait 4.9");
        Assert.Null(Object.FindObjectOfType<GameManager>());
        Run("wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
        Assert.Contains(ScoreManager.instance, Object.FindObjectsOfType<ScoreManager>());
    }

    [Fact]
    public void LeaderBoardButtonsSwapThePanels()
    {
        Assert.StartsWith("MainMenu: main menu hidden, leaderboard shown", Run("click LeaderBoard"));
        Assert.StartsWith("MainMenu: main menu shown, leaderboard hidden", Run("click BackLeaderBoard"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The status line for "click Quit" is printed, then HasQuit ends the loop before the
        // second command is read.
        Console.SetIn(new StringReader("click Quit\nclick LeaderBoard\n"));
        Game.Main();
        Assert.Single(output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void LeaderBoardListsTheStoredScores()
    {
        // One frame is needed for the manager's Awake and Start to fill the list. Game.Start then
        // rebuilds the menu so it reads the newly stored array.
        Assert.EndsWith("scores []", Run("wait 0.1"));
        PlayerPrefsX.SetIntArray("HighScore", new[] { 120, 50, 30 });
        Game.Start();
        Assert.EndsWith("scores [120, 50, 30]", Run("wait 0.1"));
    }

    [Fact]
    public void SaveScoreLogsNewHighScoresAndStoresTheScoresHighestFirst()
    {
        Run("wait 0.1");
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        ScoreManager.instance.SaveScore(50);
        ScoreManager.instance.SaveScore(30);
        ScoreManager.instance.SaveScore(80);
        // 30 is not above the best score so far, so it is logged as a plain score. The scores
        // stored afterwards are ordered highest first.
        Assert.Equal("New High Score! 50\nScore: 30\nNew High Score! 80\n", log.ToString());
        Game.Start();
        Assert.EndsWith("scores [80, 50, 30]", Run("wait 0.1"));
    }

    [Fact]
    public void MovementFollowsTheAxesWithinTheBoundsUntilDeath()
    {
        Transform player = Play().transform;
        Run("axis Horizontal 1", "wait 0.5");
        // The axis command's own frame plus 30 waiting frames make 31 frames at 5 units per
        // second.
        Assert.Equal(-6 + 31 * 5 / 60f, player.position.x, 0.001f);
        // Two more seconds would pass x = 2 and z = -3 if unchecked; the asserts show both bounds
        // hold.
        Run("wait 2", "axis Horizontal 0", "axis Vertical -1", "wait 2");
        Assert.Equal(2, player.position.x, 0.001f);
        Assert.Equal(-3, player.position.z, 0.001f);
        Die(player.GetComponent<PlayerController>());
        // Once the player is dead, input no longer moves it, so z stays at -3.
        Run("axis Vertical 1", "wait 1");
        Assert.Equal(-3, player.position.z, 0.001f);
    }

    [Fact]
    public void ColourButtonsSetTheColourAndTheMaterial()
    {
        PlayerController player = Play();
        Run("press RedAttack");
        Assert.Equal(PlayerController.OctopusColor.Red, player.CurrentColor);
        Run("press GreenAttack");
        Assert.Equal("Green", player.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Assert.Equal(new[] { "Change", "Change" }, Triggers(player));
    }

    [Fact]
    public void AttackHitsTheEnemiesInFrontAtMostOncePerInterval()
    {
        PlayerController player = Play();
        Run("wait 2.1");
        SeaEnemy seaEnemy = Object.FindObjectOfType<SeaEnemy>();
        Wave wave = Object.FindObjectOfType<Wave>();
        // Both enemies sit 1.5 units in front of the player. One attack removes the sea enemy and
        // emits one impact particle, while the wave survives and plays a sound.
        seaEnemy.transform.position = wave.transform.position = player.transform.position + Vector3.right * 1.5f;
        Run("axis DefaultAttack 1", "wait 0.05");
        Assert.Equal(new[] { "Attack" }, Triggers(player));
        Assert.Equal("Shoot", Clip(player));
        Assert.Equal(1, seaEnemy.GetComponentInChildren<ParticleSystem>().particleCount);
        Assert.DoesNotContain(seaEnemy, Object.FindObjectsOfType<SeaEnemy>());
        Assert.Contains(wave, Object.FindObjectsOfType<Wave>());
        Assert.True(wave.GetComponent<AudioSource>().isPlaying);
        seaEnemy.TakeDamage(player);
        // Scoring the removed sea enemy again shows on the label after one frame.
        Assert.StartsWith("Main: Score: 10", Run("wait 0.02"));
        Run("wait 0.1");
        // With the axis still held, a second Attack comes only after more time has passed.
        Assert.Equal(new[] { "Attack", "Attack" }, Triggers(player));
    }

    [Fact]
    public void SpawnersSendEnemiesLeftFasterAsTimeGoesOn()
    {
        Play();
        SeaEnemy first = Object.FindObjectOfType<SeaEnemy>();
        // The first sea enemy spawns at x = 10, within the z lane between the bounds.
        Assert.Equal(new Vector3(10, 0.5f, first.transform.position.z), first.transform.position);
        Assert.InRange(first.transform.position.z, -3, 3);
        Run("wait 2.1");
        Wave wave = Object.FindObjectOfType<Wave>();
        Assert.InRange(wave.transform.position.x, 9, 10);
        Run("wait 5");
        Assert.DoesNotContain(first, Object.FindObjectsOfType<SeaEnemy>());
        // Enemies spawned later move faster, and after 100 seconds fewer than 99 remain, so old
        // ones are removed.
        Assert.True(Object.FindObjectsOfType<SeaEnemy>().Last().MoveSpeed > first.MoveSpeed + 0.2f);
        Run("wait 100");
        Assert.True(Object.FindObjectsOfType<Enemy>().Length < 99);
    }

    [Fact]
    public void WaveOfThePlayersColourScoresAndAnotherDamages()
    {
        PlayerController player = Play();
        // Disabling sea enemy spawns and removing the live sea enemy leaves only waves to meet the
        // player.
        Object.FindObjectOfType<EnemySpawn>().enabled = false;
        Object.Destroy(Object.FindObjectOfType<SeaEnemy>().gameObject);
        Run("wait 2.1");
        Wave wave = Object.FindObjectOfType<Wave>();
        // Colour buttons are named after the colours, so this picks the wave's own colour.
        Run($"press {wave.GetComponentInChildren<MeshRenderer>().material.name}Attack");
        Until(() => wave.transform.position.x < -6);
        Assert.Equal("Score: 20", Label());
        Assert.Equal("WaveHit", Clip(player));

        Until(() => Object.FindObjectsOfType<Wave>().Length > 1);
        Run("wait 0.1");
        wave = Object.FindObjectsOfType<Wave>()[1];
        // Picks a colour other than the wave's, so the wave costs a life.
        Run(wave.GetComponentInChildren<MeshRenderer>().material.name == "Blue" ? "press RedAttack" : "press BlueAttack");
        Until(() => wave.transform.position.x < -6);
        Assert.Equal(9, Game.Lives());
    }

    [Fact]
    public void SeaEnemyThatMeetsThePlayerAttacksIt()
    {
        PlayerController player = Play();
        Run("wait 1");
        SeaEnemy enemy = Object.FindObjectOfType<SeaEnemy>();
        // The gap along x is |1.2| − (1 + 1) / 2 = 0.2, so the colliders do not touch.
        enemy.transform.position = player.transform.position + Vector3.right * 1.2f;
        Run("wait 0.1");
        Assert.Equal(new[] { "Attack" }, Triggers(enemy));
        Assert.Equal(9, Game.Lives());
    }

    [Fact]
    public void DamageTakesOneLifePerInvisibilityFrame()
    {
        PlayerController player = Play();
        Run("wait 1");
        player.TakeDamage(PlayerController.EnemyAttackType.SeaEnemy);
        // Both hits in the same frame cost a single life, taken from life10.
        player.TakeDamage(PlayerController.EnemyAttackType.SeaEnemy);
        Assert.Null(GameObject.Find("life10"));
        Assert.Equal(9, Game.Lives());
        Assert.Equal("SeaEnemyHit", Clip(player));
        // After 1.1 seconds another hit costs a life again.
        Run("wait 1.1");
        player.TakeDamage(PlayerController.EnemyAttackType.Wave);
        Assert.Equal(8, Game.Lives());
        Assert.Equal("WaveHit", Clip(player));
    }

    [Fact]
    public void DeathEndsTheGameAndKeepsTheScore()
    {
        PlayerController player = Play();
        Run("wait 2.1");
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
        Die(player);
        Assert.Equal("Death", Triggers(player).Last());
        Assert.Null(GameObject.Find("MovingParticles"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.False(GameObject.Find("MainMusic").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Death", Clip(player));
        Assert.NotNull(GameObject.Find("GameOver"));
        Vector2 offset = Sea().GetTextureOffset("_MainTex");
        Run("wait 1.1");
        player.TakeDamage(PlayerController.EnemyAttackType.Wave);
        // The sea offset stays fixed after death, so the sea has stopped scrolling.
        Assert.Equal(offset, Sea().GetTextureOffset("_MainTex"));
        Assert.Single(PlayerPrefsX.GetIntArray("HighScore", 0, 0));
    }

    [Fact]
    public void ScoreLabelFollowsTheScore()
    {
        PlayerController player = Play();
        player.KilledEnemy();
        Run("wait 0.02");
        Assert.Equal("Score: 10", Label());
    }

    [Fact]
    public void GameOverBackShowsTheNewScoreOnTheLeaderBoard()
    {
        Die(Play());
        // GameOverBack loads the menu by the end of its frame, so LeaderBoard is clickable at
        // once.
        string status = Run("click GameOverBack", "click LeaderBoard");
        int score = Assert.Single(PlayerPrefsX.GetIntArray("HighScore", 0, 0));
        Assert.EndsWith($"scores [{score}]", status);
    }

    [Fact]
    public void SeaScrollsLeftOverTime()
    {
        Play();
        float start = Sea().GetTextureOffset("_MainTex").x;
        Run("wait 1");
        // The texture offset moves left by 0.5 per second.
        Assert.Equal(start - 0.5f, Sea().GetTextureOffset("_MainTex").x, 0.001f);
    }

    [Fact]
    public void GizmosDrawTheSpawnersAndBounds()
    {
        Play();
        Run("gizmos");
        // The enemy spawner line is green and the wave spawner line is blue, both running along z
        // through their positions. Bounds are red: horizontal bounds run along x and vertical
        // bounds run along z.
        Assert.Contains((new Vector3(10, 0, -100), new Vector3(10, 0, 100), Color.green), Gizmos.Lines);
        Assert.Contains((new Vector3(10, 0.5f, -100), new Vector3(10, 0.5f, 100), Color.blue), Gizmos.Lines);
        Assert.Contains((new Vector3(-100, 0, 3), new Vector3(100, 0, 3), Color.red), Gizmos.Lines);
        Assert.Contains((new Vector3(-8, 0, -100), new Vector3(-8, 0, 100), Color.red), Gizmos.Lines);
    }
}
