// Stand-in for the Unity engine, not Unity's code: sound, animation, camera and drawing keep what
// is set on them; no sound is made and nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// In seconds; set by the scene, as an imported clip has it.
        /// </summary>
        public float length { get; set; }
    }

    public class AudioSource : Component
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }

        /// <summary>
        /// True from the time it was started to until Stop.
        /// </summary>
        public bool isPlaying => _playing && Time.time >= _startTime;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _startTime = Time.time + delay;
        }

        public void Stop() => _playing = false;
    }

    public class Animator : Component
    {
        private readonly Dictionary<int, bool> _bools = new();

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(int id, bool value) => _bools[id] = value;

        public bool GetBool(string name) => _bools.GetValueOrDefault(StringToHash(name));
    }

    public class Camera : Component
    {
        /// <summary>
        /// A pinhole at the camera's position looking along +z, with 60 degrees of vertical view on a
        /// 1920 x 1080 screen; z of the screen point is the depth.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float scale = MathF.Tan(MathF.PI / 6f) * position.z / 540f;
            return transform.position + new Vector3((position.x - 960f) * scale, (position.y - 540f) * scale, position.z);
        }
    }

    public class Material : Object
    {
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class LineRenderer : Component
    {
        private Vector3[] _positions = Array.Empty<Vector3>();

        public Material material { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; }
        public int numCapVertices { get; set; }
        public AnimationCurve widthCurve { get; set; }
        public float widthMultiplier { get; set; }

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class AnimationCurve
    {
        public readonly List<(float time, float value)> keys = new();

        public void AddKey(float time, float value) => keys.Add((time, value));
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Keeps the values set on its parameters.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
