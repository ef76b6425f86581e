// Stand-in for Unity's built-in components and settings that the scripts use (Collider, AudioSource,
// Animation, CanvasGroup, Material, RenderSettings) and the inspector attributes. Nothing is drawn
// or heard: each keeps the state a player would see or hear.
using System;

namespace UnityEngine
{
    // A box of the given size centred on its transform.
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y && Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
        }
    }

    // Stops by itself at the end of its clip unless it loops; the host gives the clip's length.
    public class AudioSource : Component
    {
        public float volume = 1, time, clipLength = 1;
        public bool loop;
        bool paused;

        public bool isPlaying { get; private set; }

        // After Pause, Play resumes where it stopped.
        public void Play()
        {
            if (!paused) time = 0;
            paused = false;
            isPlaying = true;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = paused = false;
            time = 0;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time < clipLength) return;
            if (loop) time %= clipLength;
            else Stop();
        }
    }

    // Nothing is animated here.
    public class Animation : Component
    {
        public void Play() { }

        public void Stop() { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Material : Object
    {
        public Color color;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}
