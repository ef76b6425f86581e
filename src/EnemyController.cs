/*
 * Runs one enemy: it spawns near the player's x, flies toward negative z, fires at a fixed rate
 * and takes damage from player bullets. Start caches references, places the enemy and subscribes
 * it so that any start, continue, life loss or return to the menu removes it. When its health
 * reaches zero, it spawns an explosion, asks EnemyManager for a sound, adds score and destroys
 * itself.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour {
	[Header("Movement")]
	[SerializeField] private Vector3 vec_startPosition;
	[SerializeField] private float minBound = -10f, maxBound = 10f, movementSpeed = 10f;
	[Header("Firing")]
	[SerializeField] private GameObject go_bullet;
	[SerializeField] private float fireRate;
	public bool isCapableOfFiring;
	[Header("Health")]
	[SerializeField] private float maxHealth = 100f;
	[SerializeField] private float strength = 1.0f;
	[SerializeField] private GameObject go_explosion;
	private PlayerController scr_playerController;
	private EnemyManager scr_enemyManager;
	private UIManager scr_uiManager;
	private Transform tr_bulletSpawnPoint;
	private GameObject go_player;
	private float nextFire;
	private float health;
	private AudioSource as_explode;

	void Start() {
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}
	void GetReferences() {
		as_explode = GetComponent<AudioSource>();
		go_player = GameObject.FindGameObjectWithTag("Player");
		scr_playerController = go_player.GetComponent<PlayerController>();
		scr_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
		scr_enemyManager = GameObject.FindGameObjectWithTag("EnemyManager").GetComponent<EnemyManager>();
	}

	void SetInitialParameters() {
		if(go_player == null) {
			vec_startPosition.x = Random.Range(minBound, maxBound);
		}
		else {
			// The spawn range is the player's x plus or minus 6, clamped to the bounds. Example: a
			// player at x=8 with bounds of ±10 gives a range from 2 to 10.
			float minX = Mathf.Max(go_player.transform.position.x - 6, minBound);
			float maxX = Mathf.Min(go_player.transform.position.x + 6, maxBound);
			vec_startPosition.x = Random.Range(minX, maxX);
		}
		transform.position = vec_startPosition;
		// The second child is the muzzle where bullets appear.
		tr_bulletSpawnPoint = transform.GetChild(1);
		health = maxHealth;
	}

	void SubscribeEvents() {
		UIManager.GameStart += OnGameStart;
		UIManager.GoBackToMenu += OnGameStart;
		UIManager.GameStartOverReward += OnGameStart;
		UIManager.GameStartOverLifeLose += OnGameStart;
	}

	void OnDestroy() {
		UIManager.GameStart -= OnGameStart;
		UIManager.GoBackToMenu -= OnGameStart;
		UIManager.GameStartOverReward -= OnGameStart;
		UIManager.GameStartOverLifeLose -= OnGameStart;
	}

	void OnGameStart() {
		Destroy(gameObject);
	}

	void Update() {
		if(!scr_uiManager.isPlaying) { return; }
		transform.position -= new Vector3(0, 0, Time.deltaTime * movementSpeed);

		if(isCapableOfFiring && Time.time > nextFire) {
			Fire();
			// Example: a fireRate of 2 fires every 0.5 seconds.
			nextFire = Time.time + 1f / fireRate;
		}
	}

	void Fire() {
		// Rotating -90 degrees about x turns the bullet's up axis to negative z, the way enemies
		// travel.
		GameObject go_fire = Instantiate(go_bullet, tr_bulletSpawnPoint.position, Quaternion.Euler(-90, 0, 0));
		// The tag keeps this bullet from hurting enemies, which react only to BulletPlayer.
		go_fire.tag = "BulletEnemy";
	}

	void OnTriggerEnter(Collider _other) {
		if(_other.CompareTag("BulletPlayer")) {
			float bulletDamage = GetDamage(_other.GetComponent<Bullet>());
			health -= bulletDamage;
			Destroy(_other.gameObject);
			if(health <= 0) {
				OutOfHealth();
			}
		}
	}

	float GetDamage(Bullet _bullet) {
		// Example: a damage of 100 against a strength of 2 takes 50, so an enemy with 100 health
		// needs two hits.
		return _bullet.damage / strength;
	}

	void OutOfHealth() {
		health = 0;
		Instantiate(go_explosion, transform.position, Quaternion.identity);
		scr_enemyManager.PlayExplosion();
		scr_playerController.IncrementScoreBy(200);
		Destroy(gameObject);
	}
}
