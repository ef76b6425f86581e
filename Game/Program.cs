// The console host: builds the scene, then reads one command a line (typed, or piped from a file)
// and says what happened. It stands in for the phone: its screen, buttons, tilt and back key.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program owns one Scene and turns each input line into a command. Run parses the line, then
/// either runs frames or calls the UIManager's methods directly, and returns one line of output.
/// Look reads the scene's current state back as text.
/// </summary>
public class Program
{
    /// <summary>
    /// One frame is a thirtieth of a second, so "wait 1" runs 30 frames.
    /// </summary>
    const float FrameLength = 1f / 30;

    // The screens a player can see, by the UIManager field that holds each.
    static readonly string[] Screens = { "cg_menu", "cg_optionsMenu", "cg_spaceshipsMenu", "cg_warning", "cg_quit", "cg_player", "cg_pauseScreen",
        "cg_youLost", "cg_livesRemaining", "cg_rewardScreen", "cg_gameover" };

    /// <summary>
    /// The field initializer runs before the constructor body, so every object exists and every
    /// field is set before the first frame starts the scripts.
    /// </summary>
    public readonly Scene scene = new Scene();

    // The scene's first frame runs the scripts' Start, as loading it does.
    public Program()
    {
        Engine.RunFrame(FrameLength);
    }

    static void Main()
    {
        var program = new Program();
        string line;
        // The loop ends at the end of input, or as soon as any command, such as quit or a button
        // whose method quits, has set quitRequested.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            Console.WriteLine(program.Run(line));
        Application.Quit();
        // UnloadScene destroys every object, which runs their OnDestroy, and clears quitRequested
        // again.
        Engine.UnloadScene();
    }

    public string Run(string line)
    {
        // RemoveEmptyEntries makes extra spaces harmless. A blank line gives an empty array, whose
        // FirstOrDefault is null, and that case returns an empty reply.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null: return "";
            case "wait":
                // Seconds become a rounded count of frames: "wait 0.1" gives 0.1 / (1/30) = 3
                // frames. The loop stops early once a frame requests quit, so the reported time
                // can be short of the time asked for.
                for (int i = (int)Math.Round(Number(words[1]) / FrameLength); i > 0 && !Application.quitRequested; i--) Engine.RunFrame(FrameLength);
                return $"time {Time.time:0.00} s";
            case "tilt":
                // Only the x tilt is set, with y and z at zero. The static value stays in place
                // for every later frame until the next tilt command.
                Input.acceleration = new Vector3(Number(words[1]), 0, 0);
                return "tilt " + words[1];
            case "tap":
                // A tap takes two frames, a Began touch and then an Ended one, so it advances the
                // clock by 2/30 s.
                Frame(new Touch { phase = TouchPhase.Began });
                Frame(new Touch { phase = TouchPhase.Ended });
                return "tap";
            case "esc":
                Input.keysDown.Add(KeyCode.Escape);
                // The key is in keysDown for exactly one frame, so GetKeyDown sees a single press.
                Frame();
                Input.keysDown.Clear();
                return "back key";
            // The optional third word is the slider value for music or sound, or the ship index
            // for ship. It defaults to 0.
            case "click": return Click(words[1], words.Length > 2 ? Number(words[2]) : 0);
            case "look": return Look();
            case "quit":
                Application.Quit();
                return "quit";
            default: return "unknown command " + words[0];
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale is.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// The touches exist only for this one frame. Called with no arguments, it runs a frame with no
    /// touches.
    /// </summary>
    static void Frame(params Touch[] touches)
    {
        Input.touches = touches;
        Engine.RunFrame(FrameLength);
        Input.touches = new Touch[0];
    }

    // Presses a button as the scene's did: the UIManager (or CameraController) method and the click
    // sound, only when one of the button's screens is interactable.
    string Click(string name, float value)
    {
        // Each button name maps to the screens it sits on and the method it calls. The slider
        // buttons first store the value in the slider and then pass that same value to the
        // handler.
        UIManager ui = scene.ui;
        (string[] screens, Action press) button = name switch
        {
            "play" => (new[] { "cg_menu" }, ui.OnPlay),
            "options" => (new[] { "cg_menu" }, ui.OnOptionsMenu),
            "music" => (new[] { "cg_optionsMenu" }, () => ui.OnMusicVolumeChange(scene.Part<Slider>("slider_musicVolume").value = value)),
            "sound" => (new[] { "cg_optionsMenu" }, () => ui.OnSoundVolumeChange(scene.Part<Slider>("slider_soundVolume").value = value)),
            "options-close" => (new[] { "cg_optionsMenu" }, ui.OnOptionsMenuClose),
            "ships" => (new[] { "cg_menu" }, ui.OnSpacechispsMenu),
            "ship" => (new[] { "cg_spaceshipsMenu" }, () => ui.OnSpaceshipChoose((int)value)),
            "ships-close" => (new[] { "cg_spaceshipsMenu" }, ui.OnSpaceshipMenuClose),
            "pause" => (new[] { "cg_player", "cg_pauseScreen" }, ui.OnPauseToggle),
            "restart" => (new[] { "cg_gameover", "cg_pauseScreen" }, ui.OnRestart),
            "menu" => (new[] { "cg_gameover" }, ui.OnGoBack),
            "pause-menu" => (new[] { "cg_pauseScreen" }, ui.OnGoBackPauseScreen),
            "watch-ad" => (new[] { "cg_rewardScreen" }, ui.OnShowRewardVideo),
            "cancel-ad" => (new[] { "cg_rewardScreen" }, ui.OnCancelReward),
            "quit" => (new[] { "cg_quit" }, ui.OnQuit),
            "quit-cancel" => (new[] { "cg_quit" }, ui.OnQuitCancel),
            "shake" => (new[] { "cg_player" }, scene.cameraController.Button),
            _ => (null, null)
        };
        // A name missing from the table falls to the default arm, which gives (null, null).
        if (button.screens == null) return "no button " + name;
        // A button works if any of its screens is interactable. For example, pause works both from
        // the in-game HUD and from the pause screen.
        if (!button.screens.Any(s => scene.Part<CanvasGroup>(s).interactable)) return name + ": its screen is not interactable";
        ui.OnAnyButtonClick();
        // No frame runs here, so anything the method starts as a coroutine only shows after a
        // later wait, tap or esc.
        button.press();
        return "clicked " + name;
    }

    // What a player would see and hear.
    string Look()
    {
        var text = new StringBuilder();
        foreach (string screen in Screens)
        {
            CanvasGroup group = scene.Part<CanvasGroup>(screen);
            // A screen whose alpha is zero is hidden and is left out entirely.
            if (group.alpha <= 0) continue;
            // screen[3..] drops the "cg_" prefix, so "cg_menu" prints as "menu".
            text.Append($"{screen[3..]} {group.alpha:0.00}{(group.interactable ? "" : " (inactive)")}:");
            // Skip(1) drops the screen's own transform, which comes first, and inactive widgets
            // are left out.
            foreach (Transform widget in group.GetComponentsInChildren<Transform>().Skip(1).Where(w => w.gameObject.activeInHierarchy))
                text.Append(" " + Describe(widget.gameObject));
            text.AppendLine();
        }
        foreach (string banner in new[] { "rt_spaceshipUnlocked", "rt_recordBroken" })
            if (scene.Part<RectTransform>(banner).anchoredPosition.y < 25) text.AppendLine($"banner {banner[3..]}");
        if (scene.Part<RectTransform>("rt_milestone").GetComponent<CanvasGroup>().alpha > 0) text.AppendLine("banner milestone");
        Transform ship = scene.player.transform;
        // For a rotation about z alone, 2·atan2(z, w) is the angle. z = sin 15°, w = cos 15° gives
        // a roll of 30.0. The ship index is printed 1-based.
        text.AppendLine(scene.player.activeSelf
            ? $"ship {scene.playerController.currentSpaceship + 1} at x {ship.position.x:0.00}, roll {2 * Math.Atan2(ship.rotation.z, ship.rotation.w) * 180 / Math.PI:0.0}"
            : "ship gone");
        text.AppendLine($"record {scene.playerController.record}, ships unlocked {scene.ui.unlockedSpacehips}");
        text.AppendLine("enemies:" + string.Concat(Engine.objects.Where(o => o.CompareTag("Enemy") && o.activeInHierarchy).Select(o => $" ({o.transform.position.x:0.0}, {o.transform.position.z:0.0})")));
        // These counts include every object with the tag, active or not.
        text.AppendLine($"bullets: {Engine.objects.Count(o => o.CompareTag("BulletPlayer"))} player, {Engine.objects.Count(o => o.CompareTag("BulletEnemy"))} enemy");
        text.AppendLine("sounds:" + string.Concat(scene.sounds.Where(s => s.source.isPlaying).Select(s => $" {s.name} {s.source.volume:0.00}")));
        Color c = scene.ground.color;
        // The camera offset is the main camera's local x, which CameraShaker moves during a shake.
        text.Append($"ground ({c.r:0.0}, {c.g:0.0}, {c.b:0.0}), sky {RenderSettings.skybox.name}, camera offset {scene.mainCamera.localPosition.x:0.00}");
        return text.ToString();
    }

    static string Describe(GameObject o)
    {
        // The checks run in order, so an object with both a Text and an Image is described by its
        // text.
        if (o.GetComponent<Text>() is Text t) return $"{o.name} \"{t.text}\"";
        if (o.GetComponent<Image>() is Image i) return $"{o.name} {i.fillAmount:0.00}";
        if (o.GetComponent<Slider>() is Slider s) return $"{o.name} {s.value:0.00}";
        return o.name;
    }
}
