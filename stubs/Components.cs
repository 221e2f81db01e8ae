// Stand-in for the Unity engine, not the engine itself: the components and services that only keep
// the state their called members set, readable by the host and the tests.
using System;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 1;
        float playedAt = float.NegativeInfinity;

        public void Play() => playedAt = Time.time;

        /// <summary>True for the duration after Play.</summary>
        public bool IsAlive() => Time.time < playedAt + duration;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        public string state;
        public ImmutableDictionary<string, bool> bools = ImmutableDictionary<string, bool>.Empty;

        public void Play(string stateName) => state = stateName;

        public void SetBool(string name, bool value) => bools = bools.SetItem(name, value);
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the scene's objects go and the scene's builder, if the
        /// host registered one, makes the next.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

namespace UnityEngine.Audio
{
    // PlayerController imports this namespace but uses nothing in it.
    class Unused
    {
    }
}
