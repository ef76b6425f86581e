/*
 * Spawns enemies at a rate that grows with each checkpoint and switches to stronger enemy types at
 * score thresholds. Update spawns only while the game is started, playing, not over and the player
 * exists. A full start resets the type and rate. Continuing after a reward only clears the
 * game-over flag, so progress stays. It also plays explosion sounds from a pool of AudioSources.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour {
	[SerializeField] private GameObject[] go_enemy;
	[SerializeField] private float spawnRate, spawnRateIncrementValue;
	/// <summary>
	/// These are the checkpoint values at which enemy types 1 and 2 unlock.
	/// </summary>
	private int[] newEnemyCheckpoints = new int[3] { 0, 2000, 4000 };
	private Transform tr_player;
	private PlayerController scr_playerController;
	private UIManager scr_uiManager;
	private AudioSource[] as_explosions;
	private float nextSpawnTime, initialSpawnRate;
	private uint enemyId;
	private bool isGameOver;

	void Start() {
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	void GetReferences() {
		tr_player = GameObject.FindGameObjectWithTag("Player").transform;
		scr_playerController = tr_player.GetComponent<PlayerController>();
		scr_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
		as_explosions = GetComponents<AudioSource>();
	}

	void SetInitialParameters() {
		initialSpawnRate = spawnRate;
	}

	void SubscribeEvents() {
		UIManager.GameStart += OnGameStart;
		UIManager.GameStartOverReward += OnGameStartOverReward;
		PlayerController.GameOver += OnGameOver;
		PlayerController.CheckpointCrossed += OnCheckpointCross;
	}

	void OnDestroy() {
		UIManager.GameStart -= OnGameStart;
		UIManager.GameStartOverReward -= OnGameStartOverReward;
		PlayerController.GameOver -= OnGameOver;
		PlayerController.CheckpointCrossed -= OnCheckpointCross;
	}

	void OnGameStart() {
		enemyId = 0;
		isGameOver = false;
		spawnRate = initialSpawnRate;
	}

	void OnGameStartOverReward() {
		isGameOver = false;
	}

	void OnGameOver() {
		isGameOver = true;
	}

	void OnCheckpointCross(int _currentCheckpoint) {
		// Advances at most one type per checkpoint, and only while another prefab exists. Example:
		// checkpoint 2000 at type 0 moves to type 1.
		if((enemyId + 1) < go_enemy.Length && _currentCheckpoint >= newEnemyCheckpoints[enemyId + 1]) {
			enemyId++;
		}
		// Above 4.5 spawns per second, growth slows to 0.005 per checkpoint.
		if(spawnRate > 4.5) {
			spawnRate += 0.005f;
		}
		else {
			spawnRate += spawnRateIncrementValue;
		}
	}

	void Update() {
		if(isGameOver) { return; }
		if(!scr_uiManager.isStarted || !scr_uiManager.isPlaying) { return; }
		if(tr_player == null) { return; }
		if(Time.time > nextSpawnTime) {
			Instantiate();
			// Example: a rate of 2 spawns every 0.5 seconds.
			nextSpawnTime = Time.time + 1f / spawnRate;
		}
	}

	void Instantiate() {
		// Spawns at the origin, and EnemyController sets the real position in its Start.
		Instantiate(go_enemy[enemyId], Vector3.zero, Quaternion.identity);
	}

	public void PlayExplosion() {
		// When every source is playing, the sound is skipped rather than cutting one off.
		int freeAudioSourceIndex = GetFreeAudioSoorceIndex();
		if(freeAudioSourceIndex == -1) { return; }
		as_explosions[freeAudioSourceIndex].Play();
	}

	int GetFreeAudioSoorceIndex() {
		for(int i = as_explosions.Length, j = 0; j < i; j++) {
			if(!as_explosions[j].isPlaying) {
				return j;
			}
		}
		return -1;
	}
}
