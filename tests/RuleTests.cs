/*
 * Xunit facts that drive a running game through the base harness's scripted steps ("wait", "tap",
 * "tilt", "click") and then check the ship, the UI, the enemy manager and the defaults of saved
 * preferences. Saved preferences are set with StartWith before PlayAlone begins a run. FiringEnemy
 * is shared setup for the bullet and damage facts. Reflection reads or writes private fields that
 * have no public accessor.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules that the jobs rest on, where a job's test doesn't reach them.
public class RuleTests : Play
{
    /// <summary>
    /// Returns the private field boxed, so callers compare it with a typed literal such as 2u or
    /// cast it to float; a misspelled name makes GetField return null and the call throw.
    /// </summary>
    static object Field(object script, string name) => script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);

    // Plays past the 2000 checkpoint alone, then lets the enemy manager send one enemy, which fires;
    // the enemy looks the manager up when it starts.
    GameObject FiringEnemy()
    {
        PlayAlone();
        ship.IncrementScoreBy(2000);
        Do("wait 0.1");
        // Keeping the manager active for only 0.07 s is what limits this to one enemy.
        scene.enemyManager.SetActive(true);
        Do("wait 0.07");
        scene.enemyManager.SetActive(false);
        return NextEnemy();
    }

    [Fact]
    public void With_nothing_saved_the_preferences_take_their_defaults()
    {
        Assert.Equal(0.4f, scene.Part<Slider>("slider_musicVolume").value);
        Assert.Equal(0.8f, scene.Part<Slider>("slider_soundVolume").value);
        Assert.Equal(1, scene.ui.unlockedSpacehips);
        Assert.Equal(0, ship.currentSpaceship);
        Assert.Equal(0u, ship.record);
        Assert.False(ship.isTutorialShown);
    }

    [Fact]
    public void An_enemy_bullet_takes_5_and_a_crash_drops_to_the_bar_below()
    {
        SteerTo(FiringEnemy().transform.position.x);
        // Polls for at most 150 × 0.03 = 4.5 s until the third bar drops below full.
        for (int i = 0; i < 150 && Health[2] == 1; i++) Do("wait 0.03");
        // Each bar holds 30, so one bullet leaves (30 − 5) / 30 ≈ 0.833.
        Assert.Equal(25f / 30, Health[2], 3);
        Do("wait 0.1");
        // A nonzero camera offset after the hit shows the camera is shaking.
        Assert.NotEqual(0, scene.mainCamera.localPosition.x);

        Crash();
        Assert.Equal(new[] { 1f, 1f, 0f }, Health);
    }

    [Fact]
    public void The_checkpoint_bonus_is_paid_only_for_new_ground()
    {
        StartWith(() => PlayerPrefs.SetInt(PlayerPreferences.str_lastCheckpoint, 1000));
        PlayAlone();
        Do("wait 25.3");
        // Starting from the saved 1000, a paid bonus would push the score past 1015.
        Assert.InRange(ship.score, 1000u, 1015u);
        Assert.Equal(0, scene.Part<RectTransform>("rt_milestone").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void Ships_unlock_at_2000_and_4000_only()
    {
        PlayAlone();
        // 3100 passes 2000 but not 4000, so only one extra ship unlocks; the second step to 5100
        // passes 4000.
        ship.IncrementScoreBy(3100);
        Do("wait 0.2");
        Assert.Equal(2, scene.ui.unlockedSpacehips);

        ship.IncrementScoreBy(2000);
        Do("wait 0.2");
        Assert.Equal(3, scene.ui.unlockedSpacehips);
        Assert.Empty(Tagged("Untagged").FindAll(o => o.name.StartsWith("lock")));
    }

    [Fact]
    public void Checkpoints_step_the_enemy_type_and_spawn_rate_until_a_new_run()
    {
        PlayAlone();
        ship.IncrementScoreBy(5100);
        Do("wait 0.3");
        EnemyManager manager = scene.enemyManager.GetComponent<EnemyManager>();
        Assert.Equal(2u, Field(manager, "enemyId"));
        Assert.Equal(1f, (float)Field(manager, "spawnRate"), 3);

        Do("click pause", "click restart");
        Assert.Equal(0u, Field(manager, "enemyId"));
        Assert.Equal(0.5f, (float)Field(manager, "spawnRate"));
    }

    [Fact]
    public void Damage_is_divided_by_the_enemy_strength()
    {
        GameObject enemy = FiringEnemy();
        SteerTo(enemy.transform.position.x);
        // Three hits leave the enemy alive and a fourth destroys it; Unity's == treats a destroyed
        // object as null.
        Do("tap", "tap", "tap", "wait 1");
        Assert.True(enemy != null);
        Do("tap", "wait 1");
        Assert.True(enemy == null);
    }

    [Fact]
    public void Each_ship_scores_at_its_own_rate()
    {
        StartWith(() => PlayerPrefs.SetInt(PlayerPreferences.str_spaceshipId, 2));
        PlayAlone();
        Do("wait 1");
        // Ship 2 must make 59 to 60 points in one second.
        Assert.InRange(ship.score, 59u, 60u);
    }

    [Fact]
    public void An_enemy_bullet_that_takes_the_last_health_ends_the_game_at_once()
    {
        GameObject enemy = FiringEnemy();
        // A shortcut to the last 5 of the last bar.
        typeof(PlayerController).GetField("health", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ship, 5f);
        SteerTo(enemy.transform.position.x);
        // Waits until the player object is deactivated, then 0.6 s more before checking the
        // game-over state.
        for (int i = 0; i < 150 && scene.player.activeSelf; i++) Do("wait 0.03");
        Do("wait 0.6");
        Assert.True(scene.ui.isGameOver);
        Assert.Equal(0, Screen("cg_livesRemaining").alpha);
    }

    [Fact]
    public void A_tilt_below_a_hundredth_leaves_the_ship_still()
    {
        PlayAlone();
        // A tilt of magnitude 0.003 is below 0.01, so neither position nor rotation may change.
        Do("tilt -0.003", "wait 1");
        Assert.Equal(0, ship.transform.position.x);
        Assert.Equal(0, ship.transform.rotation.z);
    }
}
