// Stand-in for UnityEngine.ParticleSystem: play state, system time, emission and particle lifetimes advanced as frames run (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each particle is held only as its remaining lifetime in seconds. MediaClock calls Tick once
    /// a frame, which follows the game object's activation and advances by deltaTime times the
    /// simulation speed. Advance then ages the lifetimes, emits at the sampled rate over time, and
    /// ends or loops the system's time.
    /// </summary>
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Cone = 4,
        Box = 5,
        Circle = 10,
        Rectangle = 18
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        TwoConstants = 3
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component, IMediaClocked
    {
        private enum State
        {
            Stopped,
            Playing,
            Paused
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        /// <summary>
        /// The shape settings, the start color and the renderer's flip are only stored. Unity uses
        /// them to place and color particles, but particles here carry nothing but their remaining
        /// life.
        /// </summary>
        [SerializeField] private bool m_ShapeEnabled = true;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private Vector3 m_ShapeRotation;
        [SerializeField] private Vector3 m_ShapeScale = Vector3.one;

        private State m_State;
        private bool m_Emitting;
        private bool m_WasActive;
        private float m_Time;
        private float m_PendingEmission;
        private readonly List<float> m_Lives = new List<float>();

        public ParticleSystem()
        {
            MediaClock.Add(this);
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying => m_State == State.Playing;
        public bool isPaused => m_State == State.Paused;
        public bool isStopped => m_State == State.Stopped;
        public bool isEmitting => m_State == State.Playing && m_Emitting;
        public int particleCount => m_Lives.Count;

        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Clamp(value, 0f, m_Duration);
        }

        public void Play(bool withChildren = true) => ForEach(withChildren, ps => ps.PlayOne());

        public void Pause(bool withChildren = true) => ForEach(withChildren, ps => ps.m_State = State.Paused);

        // The living particles go on until their lifetime ends, unless cleared.
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) =>
            ForEach(withChildren, ps => ps.StopOne(stopBehavior));

        public void Clear(bool withChildren = true) => ForEach(withChildren, ps => ps.m_Lives.Clear());

        public new bool IsAlive(bool withChildren = true)
        {
            bool alive = false;
            ForEach(withChildren, ps => alive |= ps.isEmitting || ps.m_Lives.Count > 0, false);
            return alive;
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddParticle(0f);
            }
        }

        // Fast-forwards by t seconds (from the start when restart is set), then leaves the system paused.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) =>
            ForEach(withChildren, ps => ps.SimulateOne(t, restart));

        private void PlayOne()
        {
            if (m_State == State.Stopped)
            {
                m_Time = 0f;
                m_PendingEmission = 0f;
                m_Emitting = true;
            }
            m_State = State.Playing;
        }

        private void StopOne(ParticleSystemStopBehavior stopBehavior)
        {
            m_State = State.Stopped;
            m_Emitting = false;
            m_Time = 0f;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                m_Lives.Clear();
            }
        }

        private void SimulateOne(float t, bool restart)
        {
            if (restart || m_State == State.Stopped)
            {
                m_Lives.Clear();
                m_Time = 0f;
                m_PendingEmission = 0f;
                m_Emitting = true;
            }
            m_State = State.Playing;
            // All of t is advanced in one step, and Simulate's fixedTimeStep argument is not used.
            // In Unity, setting that flag steps the system in Time.fixedDeltaTime increments.
            Advance(t * m_SimulationSpeed);
            if (m_State == State.Playing)
            {
                m_State = State.Paused;
            }
        }

        // Explicit control takes the place of play-on-awake for the current activation.
        private void ForEach(bool withChildren, Action<ParticleSystem> action, bool control = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                if (control)
                {
                    ps.m_WasActive = ps.gameObject.activeInHierarchy;
                }
                action(ps);
            }
        }

        // Becoming active plays a play-on-awake system; becoming inactive stops and clears it.
        void IMediaClocked.Tick()
        {
            bool active = gameObject.activeInHierarchy;
            if (active != m_WasActive)
            {
                m_WasActive = active;
                if (active && m_PlayOnAwake)
                {
                    PlayOne();
                }
                else if (!active)
                {
                    StopOne(ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
            if (active && m_State != State.Paused)
            {
                Advance(Time.deltaTime * m_SimulationSpeed);
            }
        }

        // Ages the particles, emits at the rate over the emitting part of dt, and ends or loops the system's time.
        private void Advance(float dt)
        {
            for (int i = m_Lives.Count - 1; i >= 0; i--)
            {
                m_Lives[i] -= dt;
                if (m_Lives[i] <= 0f)
                {
                    m_Lives.RemoveAt(i);
                }
            }
            if (isEmitting)
            {
                EmitOver(dt);
            }
            if (m_State == State.Playing && !m_Emitting && m_Lives.Count == 0)
            {
                m_State = State.Stopped;
                m_Time = 0f;
            }
        }

        private void EmitOver(float dt)
        {
            float span = m_Loop ? dt : Mathf.Clamp(m_Duration - m_Time, 0f, dt);
            if (m_EmissionEnabled)
            {
                m_PendingEmission += m_RateOverTime.Sample() * span;
                int n = (int)m_PendingEmission;
                m_PendingEmission -= n;
                for (int i = 1; i <= n; i++)
                {
                    AddParticle(dt - span * i / n);
                }
            }
            m_Time += dt;
            if (m_Time >= m_Duration)
            {
                if (m_Loop && m_Duration > 0f)
                {
                    m_Time %= m_Duration;
                }
                else
                {
                    m_Time = m_Duration;
                    m_Emitting = false;
                }
            }
        }

        private void AddParticle(float age)
        {
            float life = m_StartLifetime.Sample() - age;
            if (life > 0f && m_Lives.Count < m_MaxParticles)
            {
                m_Lives.Add(life);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) => m_System = system;

            public float duration
            {
                get => m_System.m_Duration;
                // This stub takes a new duration in any state. Unity refuses it with a warning
                // while the system is still playing.
                set => m_System.m_Duration = Mathf.Max(0.05f, value);
            }

            public bool loop
            {
                get => m_System.m_Loop;
                set => m_System.m_Loop = value;
            }

            public bool playOnAwake
            {
                get => m_System.m_PlayOnAwake;
                set => m_System.m_PlayOnAwake = value;
            }

            public MinMaxCurve startLifetime
            {
                get => m_System.m_StartLifetime;
                set => m_System.m_StartLifetime = value;
            }

            public MinMaxGradient startColor
            {
                get => m_System.m_StartColor;
                set => m_System.m_StartColor = value;
            }

            public float simulationSpeed
            {
                get => m_System.m_SimulationSpeed;
                set => m_System.m_SimulationSpeed = value;
            }

            public int maxParticles
            {
                get => m_System.m_MaxParticles;
                set => m_System.m_MaxParticles = Math.Max(0, value);
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) => m_System = system;

            public bool enabled
            {
                get => m_System.m_EmissionEnabled;
                set => m_System.m_EmissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => m_System.m_RateOverTime;
                set => m_System.m_RateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system) => m_System = system;

            public bool enabled
            {
                get => m_System.m_ShapeEnabled;
                set => m_System.m_ShapeEnabled = value;
            }

            public ParticleSystemShapeType shapeType
            {
                get => m_System.m_ShapeType;
                set => m_System.m_ShapeType = value;
            }

            public Vector3 rotation
            {
                get => m_System.m_ShapeRotation;
                set => m_System.m_ShapeRotation = value;
            }

            public Vector3 scale
            {
                get => m_System.m_ShapeScale;
                set => m_System.m_ShapeScale = value;
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }

            public ParticleSystemCurveMode mode
            {
                get => m_Mode;
                set => m_Mode = value;
            }

            public float constant
            {
                get => m_ConstantMax;
                set => m_ConstantMax = value;
            }

            public float constantMin
            {
                get => m_ConstantMin;
                set => m_ConstantMin = value;
            }

            public float constantMax
            {
                get => m_ConstantMax;
                set => m_ConstantMax = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

            internal float Sample() =>
                m_Mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(m_ConstantMin, m_ConstantMax) : m_ConstantMax;
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_Color;

            public MinMaxGradient(Color color) => m_Color = color;

            public Color color
            {
                get => m_Color;
                set => m_Color = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private Vector3 m_Flip;

        // 1 on an axis mirrors the particles along it.
        public Vector3 flip
        {
            get => m_Flip;
            set => m_Flip = value;
        }
    }
}
