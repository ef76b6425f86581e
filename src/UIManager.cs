using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

//This is the scrip that handles all the UI changes. So every change on a Canvas will be handled by this script.
public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Static events raised through EventManager.EventTrigger so other scripts can react to UI
    /// state changes without a reference to this object.
    /// </summary>
    public static event EventManager.eventHandler GameStart, GamePause, GameResume, GoBackToMenu, GameStartOverReward, GameStartOverLifeLose;

    [Header("Menu screen")]
    [SerializeField] private CanvasGroup cg_menu;

    [Header("Options")]
    [SerializeField] private CanvasGroup cg_optionsMenu;
    [SerializeField] private Slider slider_musicVolume;
    [SerializeField] private Slider slider_soundVolume;

    [Header("Spaceship menu")]
    [SerializeField] private CanvasGroup cg_spaceshipsMenu;
    [SerializeField] private CanvasGroup cg_warning;
    [SerializeField] private GameObject[] go_spaceshipLocks;

    [Header("Quit")]
    [SerializeField] private CanvasGroup cg_quit;

    [Header("GameOver screen")]
    [SerializeField] private CanvasGroup cg_gameover;
    [SerializeField] private Image img_progressBar;
    [SerializeField] private Text txt_scoreInGameoverScreen, txt_recordInGameoverScreen;

    [Header("Pause screen")]
    [SerializeField] private CanvasGroup cg_pauseScreen;
    [SerializeField] private Text txt_scoreInPauseScreen, txt_recordInPauseScreen;

    [Header("Player screen")]
    [SerializeField] private CanvasGroup cg_player;
    [SerializeField] private GameObject go_gameResumesIn;
    [SerializeField] private Text txt_gameResumeIn;

    [SerializeField] private CanvasGroup cg_youLost;

    [Header("Spaceship unlocked")]
    [SerializeField] RectTransform rt_spaceshipUnlocked;

    [Header("Milestone")]
    [SerializeField] RectTransform rt_milestone;

    [Header("Record broken")]
    [SerializeField] RectTransform rt_recordBroken;

    [Header("Reward")]
    [SerializeField] CanvasGroup cg_rewardScreen;
    [SerializeField] Animation anim_adLoading;

    [Header("Lives remaining")]
    [SerializeField] CanvasGroup cg_livesRemaining;
    [SerializeField] Text txt_numberOfLives, txt_gameStartsIn;
    [SerializeField] Image img_gameStartsInFill;


    //Audio sources
    [Header("Audio sources")]
    [SerializeField] private AudioSource as_background;
    [SerializeField] private AudioSource as_buttonClick;
    [SerializeField] private AudioSource as_achievement;
    [SerializeField] private AudioSource as_player;

    [HideInInspector] public bool isStarted;
    [HideInInspector] public bool isPlaying;
    [HideInInspector] public bool isGameOver;
    [HideInInspector] public int unlockedSpacehips = 1;

    private bool isQuitScreenActive;

    private GameObject go_player;
    private PlayerController scr_playerController;
    private PlayerPreferences scr_playerPreferences;
    private EnemyManager scr_enemyManager;
    private Utility scr_utitlity;

    //Queries for the coroutines
    private Coroutine cr_changeMenuCanvas, 
                      cr_changeOptionsMenu, 
                      cr_changeSpaceshipMenu, 
                      cr_changeWarningCanvas, 
                      cr_changeQuitScreen, 
                      cr_changeGameoverCanvas, 
                      cr_changePlayerCanvasCanvas, 
                      cr_changePauseScreenCanvas, 
                      cr_scoreIncrement, 
                      cr_rewardScreen,
                      cr_livesRemaining;

    [HideInInspector] public float musicVolume;
    [HideInInspector] public float soundVolume;

    private Coroutine cr_spaceshipUnlocked, cr_recordBroken;
    private int lastCheckpoint;

    //Initial positions
    private Vector3 vec_initialPositionOfSpaceshipUnlocked = new Vector3(0f, 60f, 0f);
    private Vector3 vec_finalPositionOfSpaceshipUnlocked = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// The record banner likewise rests 50 units above its shown position.
    /// </summary>
    private Vector3 vec_initialPositionOfRecordBroken = new Vector3(0f, 50f, 0f);
    private Vector3 vec_finalPositionOfRecordBroken = new Vector3(0f, 0f, 0f);

    //Milestones
    private int[] spaceshipUnlockCheckpoints = { 0, 2000, 4000 };
    /// <summary>
    /// Taken from rt_milestone in GetReferences, so that rect must carry a CanvasGroup.
    /// </summary>
    private CanvasGroup cg_milestone;

    private Coroutine cr_milestoneCanvas, cr_milestoneRect;

    private AudioSource[] as_explosions;

    private void OnEnable()
    {
        // Called in OnEnable so the ads library starts before Start and before any rewarded video
        // is requested. The second argument is test mode.
        Advertisement.Initialize("YOUR_GAME_ID", true);

        //Because this script is attached to an empty gameobject, I enable all the children's GameObjects in the OnEnable method. 
        cg_menu.gameObject.SetActive(true);
        cg_quit.gameObject.SetActive(true);
        cg_gameover.gameObject.SetActive(true);
        cg_pauseScreen.gameObject.SetActive(true);
        cg_player.gameObject.SetActive(true);
        cg_spaceshipsMenu.gameObject.SetActive(true);
        cg_optionsMenu.gameObject.SetActive(true);
        cg_warning.gameObject.SetActive(true);
        rt_spaceshipUnlocked.gameObject.SetActive(true);
        rt_recordBroken.gameObject.SetActive(true);
        rt_milestone.gameObject.SetActive(true);
        cg_rewardScreen.gameObject.SetActive(true);
        cg_youLost.gameObject.SetActive(true);
        cg_livesRemaining.gameObject.SetActive(true);
    }

    void Start()
    {
        //Getting the necessary references
        GetReferences();

        //Setting all the initial values
        SetInitialParameters();

        //Subscribe to events
        SubscribeEvents();
    }

    private void GetReferences()
    {
        go_player = GameObject.FindGameObjectWithTag("Player");
        scr_playerController = go_player.GetComponent<PlayerController>();
        scr_playerPreferences = go_player.GetComponent<PlayerPreferences>();
        scr_enemyManager = GameObject.FindGameObjectWithTag("EnemyManager").GetComponent<EnemyManager>();
        scr_utitlity = GetComponent<Utility>();
        cg_milestone = rt_milestone.GetComponent<CanvasGroup>();

        as_explosions = scr_enemyManager.GetComponentsInChildren<AudioSource>();
    }

    private void SetInitialParameters()
    {
        SetCanvasGroups();

        // Starts at zero scale so ShowMilestoneCrossed can grow it to full size.
        rt_milestone.localScale = new Vector3(0f, 0f, 0f);

        // The stored count has to be read before ShowUnlockedShips uses it.
        unlockedSpacehips = PlayerPreferences.GetNumberofUnlockedShips();

        anim_adLoading.gameObject.SetActive(false);

        go_gameResumesIn.SetActive(false);

        ShowUnlockedShips();

        // Runs after GetReferences because the sound volume is applied to the explosion sources
        // collected there.
        SetOptionsMenu();
    }

    private void SetCanvasGroups()
    {
        //CanvasGroups can be used to group any Rect objects. With CanvasGroup you can set the group's interactability, opacity, or even if the raycast can hit the object.

        //Here we're setting the CanvasGroups to the default setting and enabling the menu
        EnableCanavsGroup(cg_menu);
        DisableCanvasGroup(cg_quit);
        DisableCanvasGroup(cg_optionsMenu);
        DisableCanvasGroup(cg_spaceshipsMenu);
        DisableCanvasGroup(cg_optionsMenu);
        DisableCanvasGroup(cg_warning);
        DisableCanvasGroup(cg_player);
        DisableCanvasGroup(cg_pauseScreen);
        DisableCanvasGroup(cg_gameover);
        DisableCanvasGroup(cg_milestone);
        DisableCanvasGroup(cg_rewardScreen);
        DisableCanvasGroup(cg_youLost);
        DisableCanvasGroup(cg_livesRemaining);

        cg_menu.alpha = 1f;
        cg_quit.alpha = 0f;
        cg_spaceshipsMenu.alpha = 0f;
        cg_warning.alpha = 0f;
        cg_spaceshipsMenu.alpha = 0f;
        cg_optionsMenu.alpha = 0f;
        cg_player.alpha = 0f;
        cg_pauseScreen.alpha = 0f;
        cg_gameover.alpha = 0f;
        cg_milestone.alpha = 0f;
        cg_rewardScreen.alpha = 0f;
        cg_youLost.alpha = 0f;
        cg_livesRemaining.alpha = 0f;
    }

    private void SetOptionsMenu()
    {
        //Getting the information from the playerPrefs
        musicVolume = PlayerPreferences.GetMusicVolume();
        soundVolume = PlayerPreferences.GetSoundVolume();

        slider_musicVolume.value = musicVolume;
        slider_soundVolume.value = soundVolume;

        // Applied explicitly because setting a slider to the value it already holds does not raise
        // its change event.
        OnMusicVolumeChange(musicVolume);
        OnSoundVolumeChange(soundVolume);
    }

    private void EnableCanavsGroup(CanvasGroup _cg)
    {
        //This method can be changed to include more methods, so I made it a method which is used throughout the game.
        _cg.interactable = true;
        _cg.blocksRaycasts = true;
    }

    private void DisableCanvasGroup(CanvasGroup _cg)
    {
        //This method do the oposite of the previous method. It disables Raycast hitting an object and object's interactability.
        _cg.interactable = false;
        _cg.blocksRaycasts = false;
    }

    private void ShowUnlockedShips()
    {
        //This is the method that shows all the spaceship which were unlocked by the player. 
        for (int i = 0; i < unlockedSpacehips; i++)
        {
            // Hides the locks of the first unlockedSpacehips ships. The stored count must not
            // exceed the array length.
            go_spaceshipLocks[i].SetActive(false);
        }
    }

    private void SubscribeEvents()
    {

        GameStart += OnGameStart;
        PlayerController.GameOver += OnGameOver;
        PlayerController.RecordBroken += OnRecordBroken;
        PlayerController.CheckpointCrossed += OnCheckpointCross;
        PlayerController.LifeLose += OnLifeLose;
    }

    private void OnDestroy()
    {
        // These events are static and outlive this object, so handlers must be removed or they
        // would be called on a destroyed instance.
        GameStart -= OnGameStart;
        PlayerController.GameOver -= OnGameOver;
        PlayerController.RecordBroken -= OnRecordBroken;
        PlayerController.CheckpointCrossed -= OnCheckpointCross;
        PlayerController.LifeLose -= OnLifeLose;
    }

    private void OnGameStart()
    {
        // Read at each run start so milestone checks compare against the stored value.
        lastCheckpoint = PlayerPreferences.GetLastCheckpoint();
    }

    private void OnGameOver()
    {
        isGameOver = true;
        isPlaying = false;

        // Music stops on game over and on a lost life, and PlayBackgroundSound restarts it from
        // the start.
        StopBackgroundSound();

        DisableCanvasGroup(cg_player);

        StartCoroutine(CheckIfInternetIsAccessible(InternetAccesible));
    }

    private void StopBackgroundSound()
    {
        as_background.Stop();
    }

    //Method to check if the player is connected to the Internet. If he is, then a method to show him a reward video is executed.
    private IEnumerator CheckIfInternetIsAccessible(System.Action<bool> _action)
    {

        //Fading in the "you've lost" canvas
        scr_utitlity.ChangeCanvasAlpha(cg_youLost, 1f, 0.2f);

        //Connecting to the page to check if the Internet is available.
        float _startTime = Time.time;

        WWW www = new WWW("http://google.com");

        yield return www;

        //Because the connecting process is too fast and the player doesn't get enough time to see the "You've lost" text we disble it here. In case it took more than 1 seconds to connect, we skip this process.
        float _remainingTime = 1f - (Time.time - _startTime);

        if(_remainingTime > 0f)
        {
            float t = 0f;

            while(t < 1f)
            {
                // Dividing by _remainingTime lets t reach 1 after _remainingTime seconds rather
                // than after one second.
                t += Time.deltaTime / _remainingTime;

                yield return null;
            }
        }
        
        scr_utitlity.ChangeCanvasAlpha(cg_youLost, 0f, 0.2f);

        // A non-null error means the request failed, and the player is sent to the game over
        // screen instead of being offered an ad.
        if (www.error != null)
        {
            _action.Invoke(false);
        } else
        {
            _action.Invoke(true);
        }
    }

    //Method to decide if the agme over the reward screen or the gameover screen. If the player is not connected to the internet, then the gameover screen will be executed. Otherwise, the reward screen will get executed.
    private void InternetAccesible(bool _isConnectedToInternet)
    {
        // Without a connection no ad can load, so the reward offer is skipped.
        if (!_isConnectedToInternet)
        {
            ShowGameoverScreen();
        } else
        {
            ShowRewardScreen();
        }
    }

    private void ShowGameoverScreen()
    {
        //This is the method that will be executed when the player loses the game.
        ResetGameOverScreen();

        //Fade in the gameover screen.
        cr_changeGameoverCanvas = scr_utitlity.ChangeCanvasAlpha(cg_gameover, 1f, 0.5f);

        //Since there is the animation behind the gameover screen we wait 0.5 seconds to show the run score. This is for a better look.
        Invoke("ShowGameOverScore", 0.5f);

        isGameOver = true;
    }

    private void ResetGameOverScreen()
    {
        img_progressBar.fillAmount = 0f;
        txt_scoreInGameoverScreen.text = "0";
    }

    private void ShowGameOverScore()
    {
        //This is the method that is executed when the game over screen was faded in.
        cr_scoreIncrement = StartCoroutine(ShowGameOverScoreCoroutine());

        // The game over buttons only take input once the score count-up begins.
        EnableCanavsGroup(cg_gameover);
    }

    private void ShowRewardScreen()
    {
        //This is the screen that will be shown when the player has lost the game.
        cr_rewardScreen = scr_utitlity.ChangeCanvasAlpha(cg_rewardScreen, 1f, 0.5f);
        // Input is enabled at once, before the fade-in finishes.
        EnableCanavsGroup(cg_rewardScreen);
    }

    public void OnCancelReward()
    {
        //Method that will be executed when the player clicks on the "Cancel" button.
        HideRewardScreen();

        ShowGameoverScreen();
    }

    //Method to hide the reward screen.
    private void HideRewardScreen()
    {
        DisableCanvasGroup(cg_rewardScreen);
        cr_rewardScreen = scr_utitlity.ChangeCanvasAlpha(cg_rewardScreen, 0f, 0.5f);
    }

    public void OnShowRewardVideo()
    {
        //This the method that is execute when the player wants to watch the reward video.
        StopCoroutine("ShowRewardVideo");
        StartCoroutine("ShowRewardVideo");
    }

    private IEnumerator ShowRewardVideo()
    {
        //Showing that the ad is loading
        anim_adLoading.gameObject.SetActive(true);
        anim_adLoading.Play();

        bool _shouldShowAd = true;

        //Here we wait for the ad to be done loading.
        float _startTime = Time.time;

        // Polls once per frame until the rewarded placement is ready, giving up after 10 seconds.
        while (!Advertisement.IsReady("rewardedVideo"))
        {
            //If the ad will take more than 10 seconds to load, then the gameover screen will be shown.
            float _elapsedTime = Time.time - _startTime;

            if(_elapsedTime > 10f)
            {
                _shouldShowAd = false;
                break;
            }

            yield return null;
        }

        //Disabling the "ad loading" animation
        anim_adLoading.gameObject.SetActive(false);
        anim_adLoading.Stop();

        // The reward screen is hidden whether the ad is shown or the game over screen follows.
        HideRewardScreen();

        if (_shouldShowAd)
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        } else{
            ShowGameoverScreen();
        }
    }

    private void HandleShowResult(ShowResult _result)
    {
        //Method that handles the results from the ad that was displayed. In case the user watched the whole ad, he can Resume the game. If he skipped it, or it failed, a gameover scores screen is showed.
        if (_result == ShowResult.Finished)
        {
            ResumeGame();
        } else
        {
            ShowGameoverScreen();
        }
    }

    private void ResumeGame()
    {
        //Method that resumeds the game
        StartCoroutine("ResumeGameIn");
    }

    //Method to count down to the game resuming
    private IEnumerator ResumeGameIn()
    {

        go_gameResumesIn.SetActive(true);

        int _seconds = 3;

        txt_gameResumeIn.text = _seconds.ToString();

        // Shows 3, then 2, 1 and 0, each about one second apart, before play resumes.
        for (int i = _seconds; i > 0; i--)
        {
            float _t = 0f;
            while(_t < 1f)
            {
                _t += Time.deltaTime;

                yield return null;
            }

            _seconds--;
            txt_gameResumeIn.text = _seconds.ToString();
        }

        go_gameResumesIn.SetActive(false);

        isGameOver = false;
        isPlaying = true;

        PlayBackgroundSound();

        EnableCanavsGroup(cg_player);

        // Raised only after the countdown, so listeners restart the run once the player can see
        // it.
        EventManager.EventTrigger(GameStartOverReward);
    }

    private void OnRecordBroken()
    {
        //This method triggers when the player broke the record. Sequence of this method is the same as in the OnCheckpointCross method. The difference is that this method is used when player broke the highest distance he travelled.
        CancelInvoke("HideRecordBroken");

        as_achievement.Play();

        rt_spaceshipUnlocked.anchoredPosition = vec_initialPositionOfSpaceshipUnlocked;
        // Stops the running move so two tweens do not drive the same rect at once.
        scr_utitlity.Stop(cr_recordBroken);
        cr_recordBroken = scr_utitlity.Move(rt_recordBroken, vec_finalPositionOfRecordBroken, 0.5f);

        // The banner slides back up after 3 seconds.
        Invoke("HideRecordBroken", 3f);
    }

    private void SetBackgroundVolumeToNormal()
    {
        Utility.SetVolume(as_background, 0.4f);
    }

    private void HideRecordBroken()
    {
        cr_recordBroken = scr_utitlity.Move(rt_recordBroken, vec_initialPositionOfRecordBroken, 0.5f);
    }

    private void OnCheckpointCross(int _currentCheckpoint)
    {
        /*This method is used when player pases the checkpoint. This plays the following sequence:
         * Queries if the player deserves to get a new spaceship.
         * If he does, then the new spaceship is unlocked.
         * If he deos not, then a regular checkpoint is redeemed.
        */

        if (ShouldUnlockNewSpaceship(_currentCheckpoint))
        {
            UnlockNewSpaceship();
            ShowNewSpaceshipUnlocked();
        }else if(_currentCheckpoint > lastCheckpoint)
        {
            StartCoroutine(ShowMilestoneCrossed());
        }
    }

    private bool ShouldUnlockNewSpaceship(int _checkpoint)
    {
        //Checks if the player deserves the spaceship.
        if(unlockedSpacehips >= go_spaceshipLocks.Length)
        {
            return false;
        }
        // spaceshipUnlockCheckpoints is indexed by the number of ships already unlocked. Index 0
        // is the free first ship, so with one ship unlocked the next unlock needs checkpoint 2000.
        // The length check above must run first so the index stays in range.
        if(_checkpoint >= spaceshipUnlockCheckpoints[unlockedSpacehips] && unlockedSpacehips < go_spaceshipLocks.Length)
        {
            return true;
        } else
        {
            return false;
        }
    }

    private void UnlockNewSpaceship()
    {
        //If the player does deserve the spaceship, this will be exeucted.
        if(unlockedSpacehips >= spaceshipUnlockCheckpoints.Length)
        {
            return;
        }

        go_spaceshipLocks[unlockedSpacehips].SetActive(false);
        unlockedSpacehips++;
    }

    private void ShowNewSpaceshipUnlocked()
    {
        //This method is used to e visually show that the player deserves the new spaceship.
        CancelInvoke("HideNewSpaceshipUnlocked");

        as_achievement.Play();

        rt_recordBroken.anchoredPosition = vec_initialPositionOfRecordBroken;
        scr_utitlity.Stop(cr_spaceshipUnlocked);
        cr_spaceshipUnlocked = scr_utitlity.Move(rt_spaceshipUnlocked, vec_finalPositionOfSpaceshipUnlocked, 0.5f);

        Invoke("HideNewSpaceshipUnlocked", 3f);
    }

    private void HideNewSpaceshipUnlocked()
    {
        cr_spaceshipUnlocked = scr_utitlity.Move(rt_spaceshipUnlocked, vec_initialPositionOfSpaceshipUnlocked, 0.5f);
    }

    //Method to show the milestone checkpoint crossed on the game UI. This method is executed when the player passed a checkpoint, but that checkpoint did not unlock a new spaceship.
    private IEnumerator ShowMilestoneCrossed()
    {
        cr_milestoneCanvas = scr_utitlity.ChangeCanvasAlpha(cg_milestone, 1f, 0.2f);
        cr_milestoneRect = scr_utitlity.Scale(rt_milestone, new Vector3(1f, 1f, 1f), 0.2f);

        yield return new WaitForSeconds(1f);

        cr_milestoneCanvas = scr_utitlity.ChangeCanvasAlpha(cg_milestone, 0f, 0.2f);
    }

    private void OnLifeLose(int _remainingLives)
    {
        //This method is executed when player crashes the angle. A game ends and then resumes and the player can continue playing the game.
        isPlaying = false;

        StopBackgroundSound();

        DisableCanvasGroup(cg_player);

        txt_numberOfLives.text = _remainingLives.ToString();

        StartCoroutine("GameResumesIn");
    }

    //This method counts the time to the game resume. "Game starts in x seconds".
    private IEnumerator GameResumesIn()
    {
        string _text = "G A M E   S T A R T S   I N   ";
        int _seconds = 3;

        txt_gameStartsIn.text = _text + _seconds;

        cr_livesRemaining = scr_utitlity.ChangeCanvasAlpha(cg_livesRemaining, 1f, 0.5f);

        //This code (while cycle) animates the fill amount of the clock as if it was ticking.
        yield return cr_livesRemaining;

        for (int i = _seconds; i > 0; i--)
        {
            float _t = 0f;

            while(_t < 1f)
            {
                _t += Time.deltaTime;

                //Maps the time to the endTime and startTime
                img_gameStartsInFill.fillAmount = Mathf.Lerp(_seconds / 3f, (_seconds - 1) / 3f, _t);

                yield return null;
            }

            _seconds--;
            txt_gameStartsIn.text = _text + _seconds;
        }

        cr_livesRemaining = scr_utitlity.ChangeCanvasAlpha(cg_livesRemaining, 0f, 0.2f);

        // Listeners are told to restart before input is enabled again.
        EventManager.EventTrigger(GameStartOverLifeLose);

        isPlaying = true;

        PlayBackgroundSound();

        EnableCanavsGroup(cg_player);
    }

    private void Update()
    {
        //Detects if ESC is pressed and executes the method on some conditions.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape pauses only during a run that is not over, and toggles the quit screen only
            // on the menu. Once a run has started and ended, it does nothing.
            if(isStarted && !isGameOver)
            {
                OnPauseToggle();
            } else if(!isStarted)
            {
                QuitScreenToggle();
            }
        }
    }

    private void QuitScreenToggle()
    {
        //This gets called when the player wants to quit the game.
        if (isQuitScreenActive)
        {
            HideQuitScreen();
        }
        else
        {
            ShowQuitScreen();
        }

        // Flipped after the screen changes, so the flag always names the screen now shown.
        isQuitScreenActive = !isQuitScreenActive;
    }

    private void HideQuitScreen()
    {
        DisableCanvasGroup(cg_quit);

        cr_changeQuitScreen = scr_utitlity.ChangeCanvasAlpha(cg_quit, 0f, 0.2f);
        cr_changeMenuCanvas = scr_utitlity.ChangeCanvasAlpha(cg_menu, 1f, 0.2f);

        EnableCanavsGroup(cg_menu);
    }

    private void ShowQuitScreen()
    {
        DisableCanvasGroup(cg_menu);
        cr_changeMenuCanvas = scr_utitlity.ChangeCanvasAlpha(cg_menu, 0f, 0.2f);
        cr_changeQuitScreen = scr_utitlity.ChangeCanvasAlpha(cg_quit, 1f, 0.2f);

        EnableCanavsGroup(cg_quit);
    }

    public void OnPlay()
    {
        //This is executed on play button click. It turns off the menu and start the game.

        DisableCanvasGroup(cg_menu);
        cr_changeMenuCanvas = scr_utitlity.ChangeCanvasAlpha(cg_menu, 0f, 0.2f);

        ResetPlayerCanvas();

        cr_changePlayerCanvasCanvas = scr_utitlity.ChangeCanvasAlpha(cg_player, 1f, 0.2f);
        EnableCanavsGroup(cg_player);

        isStarted = isPlaying = true;
        isGameOver = false;

        PlayBackgroundSound();

        EventManager.EventTrigger(GameStart);
    }

    private void PlayBackgroundSound()
    {
        // Every new run or continue starts the music from the beginning.
        as_background.time = 0f;
        as_background.Play();
    }

    private void ResetPlayerCanvas()
    {
        rt_spaceshipUnlocked.anchoredPosition = vec_initialPositionOfSpaceshipUnlocked;
        rt_recordBroken.anchoredPosition = vec_initialPositionOfRecordBroken;
    }

    public void OnOptionsMenu()
    {
        scr_utitlity.Stop(cr_changeOptionsMenu);

        DisableCanvasGroup(cg_menu);
        cr_changeOptionsMenu = scr_utitlity.ChangeCanvasAlpha(cg_optionsMenu, 1f, 0.2f);

        EnableCanavsGroup(cg_optionsMenu);
    }

    public void OnMusicVolumeChange(float _volume)
    {
        musicVolume = _volume;
        as_background.volume = _volume;
    }

    public void OnSoundVolumeChange(float _volume)
    {
        soundVolume = _volume;
        as_player.volume = _volume;
        as_achievement.volume = _volume;
        as_buttonClick.volume = _volume;

        // The explosion sources are collected once at startup, so sources added to the enemy
        // manager later do not get this volume.
        int _explosionsNumber = as_explosions.Length;
        for (int i = 0; i < _explosionsNumber; i++)
        {
            as_explosions[i].volume = _volume;
        }
    }

    public void OnOptionsMenuClose()
    {
        scr_utitlity.Stop(cr_changeOptionsMenu);

        DisableCanvasGroup(cg_optionsMenu);
        cr_changeOptionsMenu = scr_utitlity.ChangeCanvasAlpha(cg_optionsMenu, 0f, 0.2f);

        EnableCanavsGroup(cg_menu);
    }

    public void OnSpacechispsMenu()
    {
        scr_utitlity.Stop(cr_changeSpaceshipMenu);

        DisableCanvasGroup(cg_menu);
        cr_changeSpaceshipMenu = scr_utitlity.ChangeCanvasAlpha(cg_spaceshipsMenu, 1f, 0.2f);

        EnableCanavsGroup(cg_spaceshipsMenu);
    }

    public void OnSpaceshipChoose(int _spaceShipId)
    {
        //Choosing the spaceship. This method gets executed on one of the spaceship's click
        if (_spaceShipId > unlockedSpacehips)
        {
            // Cancelling first means repeated clicks restart the 2 second timer instead of
            // stacking several hide calls.
            CancelInvoke("CloseSpaceshipMenuWarning");

            scr_utitlity.Stop(cr_changeWarningCanvas);
            cr_changeWarningCanvas = scr_utitlity.ChangeCanvasAlpha(cg_warning, 1f, 0.1f);
            Invoke("CloseSpaceshipMenuWarning", 2f);
            return;
        }

        // Converts the 1-based button id to the 0-based index the controller is given.
        scr_playerController.OnSpaceshipChange(_spaceShipId - 1);
        CloseSpaceshipMenu();
    }

    private void CloseSpaceshipMenuWarning()
    {
        cr_changeWarningCanvas = scr_utitlity.ChangeCanvasAlpha(cg_warning, 0f, 1f);
    }

    private void CloseSpaceshipMenu()
    {
        scr_utitlity.Stop(cr_changeSpaceshipMenu);

        DisableCanvasGroup(cg_spaceshipsMenu);
        cr_changeSpaceshipMenu = scr_utitlity.ChangeCanvasAlpha(cg_spaceshipsMenu, 0f, 0.2f);

        EnableCanavsGroup(cg_menu);
    }

    public void OnSpaceshipMenuClose()
    {
        CloseSpaceshipMenu();
    }

    //Method to animate the gameover scores. The bar getting filled and the score going up.
    private IEnumerator ShowGameOverScoreCoroutine()
    {
        float _endScore = scr_playerController.score;

        img_progressBar.fillAmount = 0f;

        float t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime;
            // t grows by frame time, so the count-up lasts about one second for any score.
            float _score = Mathf.Lerp(0f, _endScore, t);

            //This is the progress bar
            img_progressBar.fillAmount = _score / scr_playerController.record;

            //This is the text showing how much distance in meters the player passed throughout the game.
            txt_scoreInGameoverScreen.text = Utility.GetStringWithSpaceBetweenCharacters(((int) _score).ToString()) + " m";

            //This method is done for a better look. Every number is seperatet by the space tool.
            txt_recordInGameoverScreen.text = Utility.GetStringWithSpaceBetweenCharacters(scr_playerController.record.ToString()) + " m";

            yield return null;
        }
    }

    public void OnRestart()
    {
        //Hide the current screen and start the run again.
        if (isGameOver)
        {
            DisableCanvasGroup(cg_gameover);
            cr_changeGameoverCanvas = scr_utitlity.ChangeCanvasAlpha(cg_gameover, 0f, 0.5f);
        } else
        {
            DisableCanvasGroup(cg_pauseScreen);
            cr_changePauseScreenCanvas = scr_utitlity.ChangeCanvasAlpha(cg_pauseScreen, 0f, 0.5f);
        }

        EnableCanavsGroup(cg_player);

        isPlaying = true;
        isGameOver = false;

        PlayBackgroundSound();

        ResetPlayerCanvas();

        EventManager.EventTrigger(GameStart);
    }

    public void OnGoBack()
    {
        DisableCanvasGroup(cg_gameover);
        cr_changeGameoverCanvas = scr_utitlity.ChangeCanvasAlpha(cg_gameover, 0f, 0.5f);

        cr_changePlayerCanvasCanvas = scr_utitlity.ChangeCanvasAlpha(cg_player, 0f, 0.5f);

        cr_changeMenuCanvas = scr_utitlity.ChangeCanvasAlpha(cg_menu, 1f, 0.5f);
        EnableCanavsGroup(cg_menu);

        isStarted = isPlaying = false;
        // Makes sure the player object is active before its transform is reset.
        go_player.SetActive(true);
        scr_playerController.ResetPlayerTransform();

        EventManager.EventTrigger(GoBackToMenu);
    }

    public void OnPauseToggle()
    {
        //This is the method to pause/resume the current run. 
        isPlaying = !isPlaying;

        if (isPlaying)
        {
            Resume();
        } else
        {
            Pause();
        }

        // The pause screen fades to 0 when resuming and to 1 when pausing.
        cr_changePauseScreenCanvas = scr_utitlity.ChangeCanvasAlpha(cg_pauseScreen, isPlaying == true ? 0 : 1, 0.5f);
    }

    private void Resume()
    {
        // Play after Pause continues the track from where it was paused. PlayBackgroundSound
        // instead restarts it from the beginning.
        as_background.Play();
        EnableCanavsGroup(cg_player);
        DisableCanvasGroup(cg_pauseScreen);

        EventManager.EventTrigger(GameResume);
    }

    private void Pause()
    {
        as_background.Pause();
        DisableCanvasGroup(cg_player);
        EnableCanavsGroup(cg_pauseScreen);

        EventManager.EventTrigger(GamePause);

        txt_scoreInPauseScreen.text = Utility.GetStringWithSpaceBetweenCharacters(scr_playerController.score.ToString()) + " m";
        txt_recordInPauseScreen.text = Utility.GetStringWithSpaceBetweenCharacters(scr_playerController.record.ToString()) + " m";
    }

    public void OnGoBackPauseScreen()
    {
        DisableCanvasGroup(cg_pauseScreen);
        cr_changePauseScreenCanvas = scr_utitlity.ChangeCanvasAlpha(cg_pauseScreen, 0f, 0.5f);       
        // Fades the player screen; the handle stored is the pause screen's field.
        cr_changePauseScreenCanvas = scr_utitlity.ChangeCanvasAlpha(cg_player, 0f, 0.5f);

        cr_changeMenuCanvas = scr_utitlity.ChangeCanvasAlpha(cg_menu, 1f, 0.5f);
        EnableCanavsGroup(cg_menu);

        isPlaying = isStarted = false;
    }

    public void OnAnyButtonClick()
    {
        //This method will be executed on any button click. 
        as_buttonClick.Play();
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    public void OnQuitCancel()
    {
        QuitScreenToggle();
    }

}
