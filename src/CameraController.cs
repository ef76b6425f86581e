/*
 * Follows the target at the offset it had at start, and can trigger a camera shake with the public
 * settings.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	[SerializeField] private Transform tr_target;
	public float magni;
	public float rough;
	public float fadeIn;
	public float fadeOut;
	private Vector3 vec_startPosition;
	private Vector3 vec_offset;
	private float maxBoundOfCamera;
	private float minBoundOfCamera;

	// Use this for initialization
	void Start() {
		vec_startPosition = transform.position;
		vec_offset = transform.position - tr_target.position;
		maxBoundOfCamera = 8;
		minBoundOfCamera = -8;
	}

	public void Button() {
		EZCameraShake.CameraShaker.Instance.ShakeOnce(magni, rough, fadeIn, fadeOut);
	}

	void LateUpdate() {
		if(tr_target == null) { return; }
		Vector3 pos = tr_target.position + vec_offset;
		// A factor of 1 returns pos exactly, so the camera snaps to the target with no smoothing.
		Vector3 finalPosition = Vector3.Lerp(transform.position, pos, 1f);
		transform.position = finalPosition;
	}
}
