/*
 * Subscribes to the player's game-over event on start and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {
	void Start() {
		PlayerController.GameOver += OnGameOver;
	}

	void OnDestroy() {
		PlayerController.GameOver -= OnGameOver;
	}

	void OnGameOver() {

	}
}
