/*
 * Destroys every object whose collider leaves this trigger volume.
 */
using UnityEngine;

public class Boundary : MonoBehaviour {

	void OnTriggerExit(Collider other) {
		Destroy(other.gameObject);
	}
}
