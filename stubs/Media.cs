// Stand-in for the Unity engine: what it would render or play. The audio device, the particle
// simulation and the renderer are not rebuilt: sounds and mixer changes print, particles only drift
// with their velocity, lights and texts hold their values for the player's `show`.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A placeholder clip: a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length { get; }

        /// <summary>
        /// The public constructor exists only in this stub; Unity offers none and makes clips
        /// through AudioClip.Create or imported assets.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        double startedAt = -1;

        public bool isPlaying => startedAt >= 0 && clip != null && (loop || World.frameCount * World.FrameTime - startedAt < clip.length);

        public void Play()
        {
            startedAt = World.frameCount * World.FrameTime;
            Console.WriteLine($"[audio] {name} plays {clip?.name} at volume {Mathf.Format(volume)}");
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) =>
            Console.WriteLine($"[audio] {name} plays {oneShot.name} at volume {Mathf.Format(volume * volumeScale)}");

        public void Stop()
        {
            if (startedAt >= 0) Console.WriteLine($"[audio] {name} stops");
            startedAt = -1;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>Stand-in for the particle simulation: Play fills it, each frame moves the particles.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
        }

        public class MainModule
        {
            public float duration = 5f;
            /// <summary>
            /// The default here is 100, unlike Unity's 1000.
            /// </summary>
            public int maxParticles = 100;
            public MinMaxCurve startLifetime = new MinMaxCurve(5f);
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
        }

        static readonly System.Random spread = new System.Random(7);

        public MainModule main { get; private set; } = new MainModule();
        public bool playOnAwake = true;
        List<Particle> particles = new List<Particle>();

        void Awake()
        {
            if (playOnAwake) Play();
        }

        public int particleCount => particles.Count;

        public void Play(bool withChildren = true)
        {
            particles.Clear();
            Vector3 origin = main.simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            // All maxParticles particles appear at once, at rest within a unit sphere around the
            // origin, unlike Unity, which emits them over time at the emission rate.
            for (int i = 0; i < main.maxParticles; i++)
            {
                Vector3 offset = new Vector3((float)spread.NextDouble() * 2f - 1f, (float)spread.NextDouble() * 2f - 1f, (float)spread.NextDouble() * 2f - 1f);
                particles.Add(new Particle { position = origin + offset.normalized * (float)spread.NextDouble() });
            }
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) Clear();
        }

        public void Clear(bool withChildren = true) => particles.Clear();

        public int GetParticles(Particle[] buffer)
        {
            int count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();

        internal void Simulate(float deltaTime)
        {
            // Particles only drift and never die here because startLifetime is ignored, unlike
            // Unity, which removes each particle when its lifetime ends.
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                p.position += p.velocity * deltaTime;
                particles[i] = p;
            }
        }

        internal override Component CloneFor(GameObject owner)
        {
            ParticleSystem copy = (ParticleSystem)base.CloneFor(owner);
            copy.main = new MainModule { duration = main.duration, maxParticles = main.maxParticles, startLifetime = main.startLifetime, simulationSpace = main.simulationSpace };
            copy.particles = particles.ToList();
            return copy;
        }
    }

    /// <summary>Records the lines drawn for the player's `gizmos` command.</summary>
    public static class Gizmos
    {
        internal static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to, color));
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Holds the exposed parameters; a change prints.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(string name) { this.name = name; }

        /// <summary>Stand-in only: exposes a parameter, as the mixer asset would.</summary>
        public void Expose(string parameter, float value) => exposed[parameter] = value;

        public bool GetFloat(string parameter, out float value) => exposed.TryGetValue(parameter, out value);

        public bool SetFloat(string parameter, float value)
        {
            if (!exposed.ContainsKey(parameter)) return false;
            exposed[parameter] = value;
            Console.WriteLine($"[mixer] {parameter} = {Mathf.Format(value)} dB");
            return true;
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
