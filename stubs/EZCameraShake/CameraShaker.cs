// Small working replacement for the camera-shake asset's CameraShaker (own code): on the camera, it
// offsets its transform's local position by a shake that fades in and out, then rests.
using System.Collections;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;
        Vector3 restPosition;

        void Awake()
        {
            Instance = this;
            restPosition = transform.localPosition;
        }

        // Magnitude is how far it moves, roughness how fast it wobbles.
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            StartCoroutine(Shake(magnitude * 0.1f, roughness, fadeInTime, fadeOutTime));
        }

        IEnumerator Shake(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            for (float t = 0; t < fadeInTime + fadeOutTime; t += Time.deltaTime)
            {
                float strength = t < fadeInTime ? t / fadeInTime : 1 - (t - fadeInTime) / fadeOutTime;
                transform.localPosition = restPosition + new Vector3(Mathf.Sin(t * roughness * 7), Mathf.Sin(t * roughness * 5 + 1), 0) * (magnitude * strength);
                yield return null;
            }
            transform.localPosition = restPosition;
        }
    }
}
