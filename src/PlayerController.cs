/*
 * Drives the player ship during a run. Each frame while the UI manager reports play, it moves the
 * ship by device tilt, accrues a time-based score, fires on a tap, and raises the checkpoint and
 * record events. Health of 90 is split into three 30-point bars that also count as lives. An enemy
 * collision removes the rest of the current bar, an enemy bullet removes 5, and both paths end in
 * the parameterless Destroy, which raises LifeLose or GameOver. UIManager events start, continue,
 * pause or resume a run. Score, record, ship and checkpoint fields are public so PlayerPreferences
 * can store them.
 */
using UnityEngine;
using UnityEngine.UI;
	
public class PlayerController : MonoBehaviour 
{
	[Header("Movement")]
	[SerializeField]
	private float movementSpeed = 25f;
	[SerializeField]
	private float minBound;
	[SerializeField]
	private float maxBound;

	[Header("Health")]
	[SerializeField]
	private GameObject go_explosion;
	/// <summary>
	/// UpdateHealthBar only maps values up to 90, in 30-point segments. Above 90 no branch runs, so
	/// every bar stays empty and the life count is left unchanged.
	/// </summary>
	private float maxHealth = 90f;
	private float health;
	private int numberOfLivesRemaining = 3;

	[Header("Bullet")]
	[SerializeField]
	private GameObject[] go_bullets;

	/// <summary>
	/// Fractional accumulator; score is its truncated copy, refreshed in UpdateScore each frame.
	/// </summary>
	private float actualScore;
	[HideInInspector]public uint score;
	private int[] scoreMultipliers = {40, 50, 60};
	private int currentScoreMultiplier;
	private int checkpointIncrement = 1000;

	[HideInInspector]public uint record;
	/// <summary>
	/// Taken at game start. A zero here means no earlier record, so a first run never raises
	/// RecordBroken.
	/// </summary>
	private uint previousRecord;

	[Header("Canvas")]
	[SerializeField]
	private Image[] img_health;

	[SerializeField]
	private Text txt_score;

	private GameObject[] go_spaceships;

	[HideInInspector]
	public int currentSpaceship;

	private PlayerPreferences scr_playerPreferences;

	private AudioSource as_fire;

	[SerializeField]
	private Animation anim_tapToFire;

	private UIManager scr_uiManager;

	private EnemyManager scr_enemyManager;

	private Transform tr_bulletSpawnPoint;

	private bool isRecordBrokenTriggered;

	[HideInInspector]
	public int lastCheckpoint;
	private int nextCheckpoint;
	private int currentCheckpoint;

	private GameObject go_tapToFire;

	[HideInInspector]
	public bool isTutorialShown;

	private Vector2	vec2_touchPosition;

	private Vector3	vec_mousePosition;

	public static event EventManager.eventHandler GameOver;
	public static event EventManager.eventHandler RecordBroken;

	public static event EventManager.eventHandlerWithOneArg CheckpointCrossed;
	public static event EventManager.eventHandlerWithOneArg LifeLose;

	private void Start()
	{
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void GetReferences()
	{
		scr_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
		scr_enemyManager = GameObject.FindGameObjectWithTag("EnemyManager").GetComponent<EnemyManager>();
		scr_playerPreferences = GetComponent<PlayerPreferences>();
		as_fire = GetComponent<AudioSource>();
		// Children 0 to 2 are the ship models read in GetSpaceships, so the spawn point is
		// expected at child 3.
		tr_bulletSpawnPoint = transform.GetChild(3);
		go_tapToFire = anim_tapToFire.gameObject;

		GetSpaceships();
	}

	private void GetSpaceships()
	{
		go_spaceships = new GameObject[3];

		for(int i = 0; i < 3; i ++)
		{
			// All three models are hidden here and SetInitialParameters shows the chosen one, so
			// GetReferences must run first.
			go_spaceships[i] = transform.GetChild(i).gameObject;
			go_spaceships[i].SetActive(false);
		}
	}

	private void SetInitialParameters()
	{
		record = scr_playerPreferences.GetRecord();
		currentSpaceship = PlayerPreferences.GetSpaceShipId();
		go_spaceships[currentSpaceship].SetActive(true);
		anim_tapToFire.gameObject.SetActive(false);
		isTutorialShown = PlayerPreferences.IsTutorialShown();
	}

	private void SubscribeEvents()
	{
		UIManager.GameStart 			+= OnGameStart;
		UIManager.GameStartOverReward 	+= OnGameStartOverVideo;
		UIManager.GamePause 			+= OnGamePause;
		UIManager.GameResume 			+= OnGameResume;
		UIManager.GameStartOverLifeLose	+= OnGameStartOverLifeLose;
	}

	private void OnGameStart()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		previousRecord = record;
		isRecordBrokenTriggered = false;

		// Indexes by ship id, so the multiplier table needs one entry per ship; it is the score
		// rate per second.
		currentScoreMultiplier = scoreMultipliers[currentSpaceship];

		ResetPlayerTransform();

		health = maxHealth;
		numberOfLivesRemaining = 3;
		// Chained assignment: score becomes 0, then that value is converted to float for
		// actualScore.
		actualScore = score = 0;
		currentCheckpoint = 0;

		// Loaded from prefs so the checkpoint bonus is paid only for checkpoints beyond the best
		// one already reached.
		lastCheckpoint = PlayerPreferences.GetLastCheckpoint();
		nextCheckpoint = checkpointIncrement;

		ShowTutorialIfNotShown();

		UpdateHealthBar();

		gameObject.SetActive(true);
	}

	public void ResetPlayerTransform()
	{
		transform.position = new Vector3(0, 0, 0f);
		transform.rotation = Quaternion.identity;
	}

	private void ShowTutorialIfNotShown()
	{
		if(!isTutorialShown)
		{
			go_tapToFire.SetActive(true);
			anim_tapToFire.Play();
		}
	}

	private void UpdateHealthBar()
	{
		for(int i = 0; i < 3; i ++)
		{
			img_health[i].fillAmount = 0;
		}

		// Example: health 45 fills bar 0, sets bar 1 to (45-30)/30 = 0.5, and leaves 2 lives.
		if(health <= 0)
		{
			numberOfLivesRemaining = 0;
		}

		else if(health > 0 && health <= 30)
		{
			img_health[0].fillAmount = health/30;
			numberOfLivesRemaining = 1;
		}

		else if(health > 30 && health <= 60)
		{
			img_health[0].fillAmount = 1;
			img_health[1].fillAmount = (health - 30)/30;
			numberOfLivesRemaining = 2;
		}

		else if(health > 60 && health <= 90)
		{
			img_health[0].fillAmount = 1;
			img_health[1].fillAmount = 1;
			img_health[2].fillAmount = (health - 60)/30;
			numberOfLivesRemaining = 3;
		}
	}

	/// <summary>
	/// Continue after a reward: restores full health but keeps score, record flag and checkpoints,
	/// unlike OnGameStart.
	/// </summary>
	private void OnGameStartOverVideo()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		ResetPlayerTransform();

		health = maxHealth;
		numberOfLivesRemaining = 3;

		ShowTutorialIfNotShown();

		UpdateHealthBar();

		gameObject.SetActive(true);
	}

	private void OnGamePause()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	private void OnGameResume()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void OnGameStartOverLifeLose()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Continue after losing a life keeps the reduced health and the score, and only
		// repositions the ship.
		ResetPlayerTransform();

		ShowTutorialIfNotShown();

		gameObject.SetActive(true);
	}

	private void OnDestroy()
	{
		UIManager.GameStart 	-= OnGameStart;
		UIManager.GameStartOverReward	-= OnGameStartOverVideo;
		UIManager.GamePause		-= OnGamePause;
		UIManager.GameResume	-= OnGameResume;
		UIManager.GameStartOverLifeLose	-= OnGameStartOverLifeLose;
	}
	
	private void Update() 
	{
		if(!scr_uiManager.isPlaying)
			return;

		Move();
		CalculateScore();
		UpdateScore();
		Checkpoint();

		if(IsTappedOnScreen())
		{
			OnFire();

			if(!isTutorialShown)
				TutorialComplete();
		}
	}

	private void Move()
	{
		Vector3 posMove = transform.position;

		float inclination = 0;
		float inclinationZ = 0;

		float spdClamped = 0;

		// Truncates tilt to two decimals, for example 0.237 becomes 0.23, so readings below 0.01
		// count as zero.
		inclination = ((int)(Input.acceleration.x * 100))/100f;
		
		// Sideways step for this frame. At speed 25 and tilt 0.23 this is about 11.5 units per
		// second.
		inclinationZ = inclination * Time.deltaTime * movementSpeed * 2;

		Vector3 tilt;

		if(inclination < 0)
			tilt = new Vector3 (0, 0, -30);

		else if(inclination > 0)
			tilt = new Vector3 (0, 0, 30);

		else
			tilt = new Vector3 (0, 0, 0);

		spdClamped = Mathf.Abs(inclination);
		
		posMove += new Vector3 (inclinationZ, 0, 0);
		posMove.x = Mathf.Clamp (posMove.x, minBound, maxBound);

		transform.position = posMove;
		// The blend factor grows with tilt size, so stronger tilt rolls faster toward ±30 degrees.
		// At zero tilt the factor is zero and the roll holds.
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(tilt), spdClamped * Time.deltaTime * 5);
	}

	private void CalculateScore()
	{
		actualScore += Time.deltaTime * currentScoreMultiplier;
	}

	private void UpdateScore()
	{
		// The cast truncates, for example 123.9 becomes 123.
		score = (uint)actualScore;

		if(score > record)
		{
			record = score;

			// Raised at most once per run started by OnGameStart, and only if a record existed
			// before that run.
			if(!isRecordBrokenTriggered)
			{
				if(previousRecord > 0)
				{
					EventManager.EventTrigger(RecordBroken);
					isRecordBrokenTriggered = true;
				}
			}
		}

		txt_score.text = Utility.GetStringWithSpaceBetweenCharacters(score.ToString()) + " m";
	}

	private void Checkpoint()
	{
		// Strictly greater, so a score of exactly 1000 does not cross. At most one checkpoint is
		// handled per frame.
		if(score > nextCheckpoint)
		{
			EventManager.EventTrigger(CheckpointCrossed, nextCheckpoint);

			if(nextCheckpoint > lastCheckpoint)
			{
				lastCheckpoint = nextCheckpoint;
				// The 100 bonus applies only to checkpoints past the stored best, which is then
				// advanced.
				actualScore += 100;
			}

			nextCheckpoint += checkpointIncrement;
		}
	}

	private bool IsTappedOnScreen()
	{
		bool isTapped = false;
		
		// A tap is one single touch that ends or is cancelled within 0.1 pixels of where it began,
		// so a drag does not fire.
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			
			if(touch.phase == TouchPhase.Began)
			{
				vec2_touchPosition = touch.position;
				
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Vector2 touchDeltaPosition = touch.position;
				if(Vector2.Distance(vec2_touchPosition, touchDeltaPosition) < 0.1f)
				{
					isTapped = true;
				}
			}
		}
		return isTapped;
	}

	public void OnFire()
	{
		GameObject go = Instantiate(go_bullets[currentSpaceship], tr_bulletSpawnPoint.position, Quaternion.Euler(90, 0, 0));
		// The tag marks the bullet as the player's, as opposed to "BulletEnemy".
		go.tag = "BulletPlayer";

		as_fire.Play();
	}

	private void TutorialComplete()
	{
		go_tapToFire.SetActive(false);
		isTutorialShown = true;
	}

	private void OnTriggerEnter(Collider _other) 
	{
		if(_other.CompareTag("Enemy"))
		{
			LostLife(_other.gameObject);
		}

		else if(_other.CompareTag("BulletEnemy"))
		{
			Destroy(_other.gameObject);
			ReduceHealth();
		}
	}

	private void LostLife(GameObject _other)
	{
		// Removes the rest of the current bar, or a whole bar on a boundary. For example, 45
		// becomes 30 and 60 becomes 30.
		health -= (health % 30) == 0 ? 30 : (health % 30);
		
		UpdateHealthBar();

		Destroy(_other);
		
		// Calls the parameterless Destroy below, not Object.Destroy.
		Destroy();
	}

	private void Destroy()
	{
		go_tapToFire.SetActive(false);

		Instantiate(go_explosion, transform.position, Quaternion.identity);

		// Deactivating stops Update. Only the restart handlers set the object active again.
		gameObject.SetActive(false);

		scr_enemyManager.PlayExplosion();

		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// Uses the life count UpdateHealthBar just computed, so health must be updated before this
		// call.
		if(numberOfLivesRemaining > 0)
			EventManager.EventTrigger(LifeLose, numberOfLivesRemaining);

		else
			EventManager.EventTrigger(GameOver);
	}

	private void ReduceHealth()
	{
		// Six hits empty one full bar.
		health -= 5;
		UpdateHealthBar();
		EZCameraShake.CameraShaker.Instance.ShakeOnce(5f, 5f, 0.3f, 0.3f);
		if(health <= 0)
		{
			OutOfHealth();
		}
	}

	private void OutOfHealth()
	{
		EZCameraShake.CameraShaker.Instance.ShakeOnce(5f, 5f, 0.1f, 1f);		
		Destroy();
	}

	public void OnSpaceshipChange(int _spaceshipId)
	{
		// The id must be 0 to 2 to index go_spaceships and the matching go_bullets entry.
		go_spaceships[currentSpaceship].SetActive(false);
		currentSpaceship = _spaceshipId;
		go_spaceships[currentSpaceship].SetActive(true);
	}

	public void IncrementScoreBy(int _increaseBy)
	{
		actualScore += _increaseBy;
	}
}
