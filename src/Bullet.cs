/*
 * Moves a bullet along its local up axis while the game plays. It is destroyed on any start,
 * continue or life-loss restart.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	[Header("Movement")]
	[SerializeField] private float bulletSpeed = 50f;
	[Header("Damage")]
	public float damage = 100f;
	private UIManager scr_uimanager;

	void Start() {
		scr_uimanager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
		UIManager.GameStart += OnGameStart;
		UIManager.GameStartOverReward += OnGameStart;
		UIManager.GameStartOverLifeLose += OnGameStart;
	}

	void OnDestroy() {
		UIManager.GameStart -= OnGameStart;
		UIManager.GameStartOverReward -= OnGameStart;
		UIManager.GameStartOverLifeLose -= OnGameStart;
	}

	void OnGameStart() {
		Destroy(this.gameObject);
	}

	void Update() {
		if(!scr_uimanager.isPlaying) { return; }
		transform.position += transform.up * Time.deltaTime * bulletSpeed;
	}
}
