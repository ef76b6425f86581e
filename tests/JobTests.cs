/*
 * Plays the game through Play's helpers: each test gets a fresh Program with a preferences file of
 * its own, drives it with console commands such as "click play", "tilt 1" and "wait 1", and then
 * reads the scene's screens, texts, sounds and transforms. StartWith restarts the game after
 * writing saved values, PlayAlone switches the enemy manager off first, and Online points the
 * internet check at a local server that answers 200. Offline is the default, so only the tests
 * that call Online see the reward screen. Destroyed objects are checked with == null, which the
 * stubbed Object operator makes true.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// One test for each of the game's jobs, played from the start as a player does.
public class JobTests : Play
{
    [Fact]
    public void Start_shows_the_menu_and_reads_what_was_saved()
    {
        // Saved values go in before the restart, so the fresh game must read them on start.
        StartWith(() =>
        {
            PlayerPrefs.SetInt(PlayerPreferences.str_record, 500);
            PlayerPrefs.SetInt(PlayerPreferences.str_spaceshipId, 1);
            PlayerPrefs.SetInt(PlayerPreferences.str_unlockedShips, 2);
            PlayerPrefs.SetFloat(PlayerPreferences.str_musicVolume, 0.3f);
            PlayerPrefs.SetFloat(PlayerPreferences.str_soundVolume, 0.6f);
        });

        Assert.True(Shown("cg_menu"));
        Assert.Equal(0, Screen("cg_player").alpha);
        Assert.Equal(500u, ship.record);
        // With spaceshipId 1 saved, only the ship's second child, index 1, is active.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => ship.transform.GetChild(i).gameObject.activeSelf));
        // Skip(1) drops the ships menu's own transform; the stubbed GetComponentsInChildren keeps
        // inactive children, so all three entries below it are compared, and with two ships
        // unlocked only the third is active.
        Assert.Equal(new[] { false, false, true }, scene.Part<CanvasGroup>("cg_spaceshipsMenu").GetComponentsInChildren<Transform>().Skip(1).Select(l => l.gameObject.activeSelf));
        Assert.Equal(0.3f, scene.Part<Slider>("slider_musicVolume").value);
        Assert.Equal(0.6f, scene.Part<Slider>("slider_soundVolume").value);
        // The arena holds 17 children; rows are read by index elsewhere, 10 here and 2 through 16
        // in the recycling test.
        Assert.Equal(17, scene.arena.transform.childCount);
    }

    [Fact]
    public void Play_fades_the_menu_in_and_starts_the_run()
    {
        // The row's z is read before the run starts so the distance it travels can be measured.
        Transform row = scene.arena.transform.GetChild(10);
        float z = row.position.z;

        PlayAlone();
        Assert.Equal(0u, ship.score);
        Assert.Equal(new[] { 1f, 1f, 1f }, Health);
        Assert.True(Playing("music"));
        Assert.True(scene.Part<Animation>("tap to fire").gameObject.activeSelf);
        Assert.Equal("blue sky", RenderSettings.skybox.name);
        Do("wait 1");

        Assert.Equal(0, Screen("cg_menu").alpha);
        Assert.False(Screen("cg_menu").interactable);
        Assert.True(Shown("cg_player"));
        // The row has moved back by 10 during the second waited, equal to one decimal place.
        Assert.Equal(z - 10, row.position.z, 1);
    }

    [Fact]
    public void Tilt_steers_within_the_bounds_and_banks()
    {
        PlayAlone();
        Do("tilt 1", "wait 1");
        // Full tilt for a second gives exactly x = 8, so the ship is held at the bound rather than
        // passing it.
        Assert.Equal(8, ship.transform.position.x);
        // rotation.z is the quaternion's z component, positive when banked while moving toward +x
        // and negative toward -x below.
        Assert.True(ship.transform.rotation.z > 0.25f);

        // Half tilt the other way for two seconds still crosses all 16 units to the left bound at
        // -8.
        Do("tilt -0.5", "wait 2");
        Assert.Equal(-8, ship.transform.position.x);
        Assert.True(ship.transform.rotation.z < -0.25f);
    }

    [Fact]
    public void The_distance_shows_on_the_HUD_and_a_broken_record_is_announced()
    {
        // A low record of 100 is saved so a short run breaks it.
        StartWith(() => PlayerPrefs.SetInt(PlayerPreferences.str_record, 100));
        PlayAlone();
        Do("wait 2");
        // After 2 seconds the HUD shows 80 with a space between digits, a pace of 40 per second.
        Assert.Equal("8 0 m", Text("txt_score"));
        Assert.Equal(0, Screen("cg_youLost").alpha);

        // 1.2 seconds more at that pace brings the distance to about 128, past the record of 100.
        Do("wait 1.2");
        Assert.Equal(ship.score, ship.record);
        // A y of 0 means the record banner has moved into place.
        Assert.Equal(0, scene.Part<RectTransform>("rt_recordBroken").anchoredPosition.y);
        Assert.True(Playing("achievement"));
    }

    [Fact]
    public void Checkpoints_pay_a_bonus_unlock_a_ship_and_bring_firing_enemies()
    {
        PlayAlone();
        // By 25.3 seconds the first checkpoint has passed, its bonus counted in the score and its
        // milestone banner fully shown.
        Do("wait 25.3");
        Assert.InRange(ship.score, 1100u, 1115u);
        Assert.Equal(1, scene.Part<RectTransform>("rt_milestone").GetComponent<CanvasGroup>().alpha);

        // At 48.1 seconds in all, the second checkpoint unlocks a second ship and moves its banner
        // into place.
        Do("wait 22.8");
        Assert.Equal(2, scene.ui.unlockedSpacehips);
        Assert.Equal(0, scene.Part<RectTransform>("rt_spaceshipUnlocked").anchoredPosition.y);

        // PlayAlone switched the enemy manager off; turning it back on shows that the enemies now
        // coming can fire.
        scene.enemyManager.SetActive(true);
        Assert.True(NextEnemy().GetComponent<EnemyController>().isCapableOfFiring);
    }

    [Fact]
    public void A_tap_fires_and_ends_the_hint()
    {
        PlayAlone();
        Do("tap");
        // Single asserts that the tap made exactly one active player bullet.
        GameObject bullet = Tagged("BulletPlayer").Single();
        float z = bullet.transform.position.z;
        Assert.True(Playing("fire"));
        Assert.False(scene.Part<Animation>("tap to fire").gameObject.activeSelf);

        Do("wait 0.2");
        // More than 9 units in 0.2 seconds means above 45 units per second.
        Assert.True(bullet.transform.position.z > z + 9);
    }

    [Fact]
    public void An_enemy_shot_explodes_and_gives_200()
    {
        // Enemies are left on here, unlike PlayAlone.
        Do("click play");
        GameObject enemy = NextEnemy();
        float z = enemy.transform.position.z;
        // Enemies arrive within x -6 to 6, inside the ship's reach of ±8.
        Assert.InRange(enemy.transform.position.x, -6, 6);

        Do("wait 0.2");
        // 2 units in 0.2 seconds is 10 per second, the same pace as the rows.
        Assert.Equal(z - 2, enemy.transform.position.z, 1);
        // The ship is lined up with the enemy before firing so the bullet can hit.
        SteerTo(enemy.transform.position.x);
        uint score = ship.score;
        Do("tap", "wait 1");

        Assert.True(enemy == null);
        // The 200 reward plus at most 50 for the distance over the second waited, which the 40 per
        // second seen earlier fits inside.
        Assert.InRange(ship.score, score + 200, score + 250);
        Assert.True(Playing("explosion"));
    }

    [Fact]
    public void A_crash_takes_a_life_and_the_ship_respawns_after_the_countdown()
    {
        Do("click play");
        Crash();
        // The third health image empties first.
        Assert.Equal(new[] { 1f, 1f, 0f }, Health);
        Do("wait 0.6");
        Assert.Equal(1, Screen("cg_livesRemaining").alpha);
        Assert.Equal("2", Text("txt_numberOfLives"));
        // The countdown text is spaced like the score; 3 seconds later the ship is back.
        Assert.Equal("G A M E   S T A R T S   I N   3", Text("txt_gameStartsIn"));
        // Enemies present before the respawn are kept to check that they are gone after it.
        var enemies = Tagged("Enemy");

        Do("wait 3.2");
        Assert.True(scene.player.activeSelf);
        Assert.True(Shown("cg_player"));
        Assert.All(enemies, e => Assert.True(e == null));
    }

    [Fact]
    public void Game_over_says_you_lost_then_offline_counts_the_score_up_against_the_record()
    {
        LoseAllLives();
        // Game over stops the music and has already written the record to the saved preferences.
        Assert.False(Playing("music"));
        Assert.Equal((int)ship.record, PlayerPrefs.GetInt(PlayerPreferences.str_record));
        Do("wait 0.5");
        Assert.Equal(1, Screen("cg_youLost").alpha);
        Assert.Equal(0, Screen("cg_gameover").alpha);

        Do("wait 1.2");
        Assert.Equal(0, Screen("cg_youLost").alpha);
        Assert.Equal(1, Screen("cg_gameover").alpha);
        // The game-over score differs from the final score at first, as the count-up is still
        // running; 1.5 seconds later it matches.
        Assert.NotEqual(Meters(ship.score), Text("txt_scoreInGameoverScreen"));
        Do("wait 1.5");
        Assert.True(Shown("cg_gameover"));
        // Offline, the reward screen stays hidden and game over is shown directly.
        Assert.Equal(0, Screen("cg_rewardScreen").alpha);
        Assert.Equal(Meters(ship.score), Text("txt_scoreInGameoverScreen"));
        Assert.Equal(Meters(ship.record), Text("txt_recordInGameoverScreen"));
        Assert.Equal(1, scene.Part<Image>("img_progressBar").fillAmount);
    }

    [Fact]
    public void A_watched_reward_video_continues_the_run_with_full_health()
    {
        // Online answers the internet check through a local proxy, so the reward screen is
        // offered.
        Online();
        LoseAllLives();
        uint score = ship.score;
        var enemies = Tagged("Enemy");
        Do("wait 1.5");
        Assert.True(Shown("cg_rewardScreen"));
        Assert.Equal(0, Screen("cg_gameover").alpha);

        // Advertisement.viewerResult is Finished here, so the video counts as watched and the
        // resume countdown starts at 3.
        Do("click watch-ad", "wait 0.1");
        Assert.Equal("3", Text("txt_gameResumeIn"));
        Do("wait 3.3");
        Assert.Equal(0, Screen("cg_rewardScreen").alpha);
        Assert.True(scene.player.activeSelf);
        Assert.True(Shown("cg_player"));
        Assert.Equal(new[] { 1f, 1f, 1f }, Health);
        // The run goes on from the same score, adding at most 20 since the resume.
        Assert.InRange(ship.score, score + 1, score + 20);
        Assert.All(enemies, e => Assert.True(e == null));
    }

    [Theory]
    [InlineData("watch-ad", ShowResult.Skipped)]
    [InlineData("watch-ad", ShowResult.Failed)]
    [InlineData("cancel-ad", ShowResult.Skipped)]
    public void A_skipped_failed_or_cancelled_reward_leads_to_the_game_over_screen(string button, ShowResult result)
    {
        // Set before the run; Play.Dispose resets it to Finished for the next test.
        Advertisement.viewerResult = result;
        Online();
        LoseAllLives();
        Do("wait 1.5");
        Assert.True(Shown("cg_rewardScreen"));
        Do("click " + button, "wait 2");
        Assert.Equal(0, Screen("cg_rewardScreen").alpha);
        Assert.True(Shown("cg_gameover"));
        Assert.False(scene.player.activeSelf);
    }

    [Fact]
    public void Restart_from_game_over_or_pause_starts_a_new_run()
    {
        LoseAllLives();
        Do("wait 3", "click restart", "wait 0.6");
        Assert.Equal(0, Screen("cg_gameover").alpha);
        Assert.True(scene.player.activeSelf);
        Assert.Equal(new[] { 1f, 1f, 1f }, Health);
        // A score of 1 to 30 shows the new run began from zero, not from the lost run's score.
        Assert.InRange(ship.score, 1u, 30u);

        Do("click pause", "wait 1", "click restart", "wait 0.6");
        Assert.Equal(0, Screen("cg_pauseScreen").alpha);
        Assert.True(Shown("cg_player"));
        Assert.InRange(ship.score, 1u, 30u);
        // The second restart brings a different skybox from the blue sky of the first run.
        Assert.Equal("green sky", RenderSettings.skybox.name);
    }

    [Fact]
    public void Menu_from_pause_or_game_over_goes_back_to_the_menu()
    {
        PlayAlone();
        Do("wait 1", "click pause", "wait 1", "click pause-menu", "wait 0.6");
        Assert.True(Shown("cg_menu"));
        Assert.Equal(0, Screen("cg_pauseScreen").alpha);
        Assert.Equal(0, Screen("cg_player").alpha);

        // Enemies go back on so LoseAllLives has something to crash into.
        scene.enemyManager.SetActive(true);
        LoseAllLives();
        Do("wait 3", "click menu", "wait 0.6");
        Assert.True(Shown("cg_menu"));
        Assert.Equal(0, Screen("cg_gameover").alpha);
        Assert.True(scene.player.activeSelf);
        // Going back to the menu clears every active enemy.
        Assert.Empty(Tagged("Enemy"));
    }

    [Fact]
    public void Pause_stops_the_run_and_shows_the_score_until_resumed()
    {
        // A record of 1000 is saved to check its spaced display on the pause screen.
        StartWith(() => PlayerPrefs.SetInt(PlayerPreferences.str_record, 1000));
        PlayAlone();
        Do("wait 2", "click pause", "wait 0.6");
        uint score = ship.score;
        Assert.True(Shown("cg_pauseScreen"));
        Assert.Equal(Meters(score), Text("txt_scoreInPauseScreen"));
        Assert.Equal("1 0 0 0 m", Text("txt_recordInPauseScreen"));
        Assert.False(Playing("music"));
        // A second more while paused leaves the score unchanged.
        Do("wait 1");
        Assert.Equal(score, ship.score);

        // esc resumes from pause, restarting the music and the score.
        Do("esc", "wait 0.6");
        Assert.Equal(0, Screen("cg_pauseScreen").alpha);
        Assert.True(Shown("cg_player"));
        Assert.True(Playing("music"));
        Assert.True(ship.score > score);
    }

    [Fact]
    public void Volumes_reach_every_source_and_are_kept_for_the_next_start()
    {
        // The two sliders are set through the options screen before it is closed.
        Do("click options", "click music 0.2", "click sound 0.5", "click options-close", "wait 0.3");
        Assert.True(Shown("cg_menu"));
        // The source named music gets the music volume and every other source the sound volume.
        Assert.All(scene.sounds, s => Assert.Equal(s.name == "music" ? 0.2f : 0.5f, s.source.volume));

        // Restarting with nothing changed shows the volumes were saved and applied on start.
        StartWith(() => { });
        Assert.Equal(0.2f, scene.Part<Slider>("slider_musicVolume").value);
        Assert.Equal(0.5f, scene.Part<Slider>("slider_soundVolume").value);
        Assert.All(scene.sounds, s => Assert.Equal(s.name == "music" ? 0.2f : 0.5f, s.source.volume));
    }

    [Fact]
    public void An_unlocked_ship_can_be_chosen_and_a_locked_one_warns()
    {
        StartWith(() => PlayerPrefs.SetInt(PlayerPreferences.str_unlockedShips, 2));
        // With two ships unlocked, ship 3 is locked and brings up a warning that is gone about 3
        // seconds later.
        Do("click ships", "click ship 3", "wait 0.5");
        Assert.Equal(1, Screen("cg_warning").alpha);
        Do("wait 2.6");
        Assert.Equal(0, Screen("cg_warning").alpha);

        Do("click ship 2", "wait 0.3");
        Assert.True(Shown("cg_menu"));
        // Choosing ship 2 returns to the menu and activates the ship's second child.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => ship.transform.GetChild(i).gameObject.activeSelf));
        Transform row = scene.arena.transform.GetChild(10);
        float z = row.position.z;
        PlayAlone();
        Do("tap");
        // Ship 2's bullets do 150 damage.
        Assert.Equal(150, Tagged("BulletPlayer").Single().GetComponent<Bullet>().damage);
        Do("wait 0.93");
        // The row moves 12 over the 0.93 seconds waited, about 12.9 per second against the first
        // ship's 10.
        Assert.Equal(z - 12, row.position.z, 1);
    }

    [Fact]
    public void The_back_key_toggles_the_quit_screen_and_quit_saves()
    {
        // esc on the menu toggles the quit screen, which blocks the menu while shown.
        Do("esc", "wait 0.3");
        Assert.True(Shown("cg_quit"));
        Assert.False(Screen("cg_menu").interactable);
        Do("esc", "wait 0.3");
        Assert.True(Shown("cg_menu"));
        Assert.Equal(0, Screen("cg_quit").alpha);

        Do("esc", "click quit");
        // Quit only sets Application.quitRequested; unloading the scene then finishes the quit so
        // the saved preferences can be checked.
        Assert.True(Application.quitRequested);
        Engine.UnloadScene();
        Assert.True(PlayerPrefs.HasKey(PlayerPreferences.str_record));
        // The sound volume saved is 0.8, though this test never set one.
        Assert.Equal(0.8f, PlayerPrefs.GetFloat(PlayerPreferences.str_soundVolume));
    }

    [Fact]
    public void The_camera_follows_the_ship_and_shakes()
    {
        PlayAlone();
        Do("tilt 1", "wait 1");
        // The camera controller follows the ship's x to the bound of 8.
        Assert.Equal(8, scene.cameraController.transform.position.x);

        Do("click shake", "wait 0.1");
        // The shake moves the main camera off its local origin, and it settles back to 0 within
        // 1.5 seconds.
        Assert.NotEqual(0, scene.mainCamera.localPosition.x);
        Do("wait 1.5");
        Assert.Equal(0, scene.mainCamera.localPosition.x);
    }

    [Fact]
    public void The_boundary_removes_bullets_and_explosions_remove_themselves()
    {
        Do("click play", "tap");
        GameObject bullet = Tagged("BulletPlayer").Single();
        Do("wait 1.5");
        // At over 45 units per second the bullet reaches the boundary within 1.5 seconds and is
        // gone.
        Assert.True(bullet == null);

        Crash();
        // A crash leaves exactly one active explosion, which removes itself within 2.1 seconds.
        Assert.Single(Engine.objects.Where(o => o.GetComponent<Explosion>() != null && o.activeInHierarchy));
        Do("wait 2.1");
        Assert.Empty(Engine.objects.Where(o => o.GetComponent<Explosion>() != null && o.activeInHierarchy));
    }

    [Fact]
    public void Rows_recycle_to_the_front_end_to_end()
    {
        PlayAlone();
        Do("wait 10");
        // Children 2 to 16 are the 15 rows; sorting by z orders them from the nearest.
        float[] z = Enumerable.Range(2, 15).Select(i => scene.arena.transform.GetChild(i).position.z).OrderBy(v => v).ToArray();
        // The nearest row stays beyond -1.5, so rows go back to the front before falling far
        // behind.
        Assert.True(z[0] > -1.5f);
        // Each gap between neighbours, later minus earlier, lies within 3.6 to 4.05, so the
        // recycled rows sit end to end with no holes or overlaps.
        Assert.All(z.Skip(1).Zip(z, (a, b) => a - b), gap => Assert.InRange(gap, 3.6f, 4.05f));
    }
}
