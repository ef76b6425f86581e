/*
 * Destroys its object destroyAfterSeconds after it spawns, through a named Invoke.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	[SerializeField] private float destroyAfterSeconds = 2f;

	void Start() {
		Invoke("Destroy", destroyAfterSeconds);
	}

	void Destroy() {
		Destroy(gameObject);
	}
}
