// Stand-in for the Unity engine (UnityEngine.ParticleSystem and its modules): nothing is simulated.
// The system keeps its play state, its module values and the particles set on it. Modules are
// views onto the system, so writing through a module copy changes the system, as in Unity.
using System;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			private ParticleSystemCurveMode m_Mode;
			private float m_CurveMultiplier;
			private AnimationCurve m_CurveMax;
			private float m_ConstantMin;
			private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_Mode = ParticleSystemCurveMode.Constant;
				m_CurveMultiplier = 0f;
				m_CurveMax = null;
				m_ConstantMin = 0f;
				m_ConstantMax = constant;
			}

			public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
			/// The single curve is the max curve, as in Unity.
			public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
			/// The single constant is the max constant, as in Unity.
			public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
			public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float size { get; set; }
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }

			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve gravityModifier { get { return m_System.m_GravityModifier; } set { m_System.m_GravityModifier = value; } }
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem m_System;
			internal ShapeModule(ParticleSystem system) { m_System = system; }

			public Vector3 scale { get { return m_System.m_ShapeScale; } set { m_System.m_ShapeScale = value; } }
			public float length { get { return m_System.m_ShapeLength; } set { m_System.m_ShapeLength = value; } }
			public float meshScale { get { return m_System.m_ShapeMeshScale; } set { m_System.m_ShapeMeshScale = value; } }
			public float normalOffset { get { return m_System.m_ShapeNormalOffset; } set { m_System.m_ShapeNormalOffset = value; } }
			public float radius { get { return m_System.m_ShapeRadius; } set { m_System.m_ShapeRadius = value; } }
			/// <summary>
			/// Read-only in this stub, so radiusSpread stays at its default of zero; Unity's
			/// ShapeModule.radiusSpread can also be set.
			/// </summary>
			public float radiusSpread { get { return m_System.m_ShapeRadiusSpread; } }
			public MinMaxCurve arcSpeed { get { return m_System.m_ShapeArcSpeed; } set { m_System.m_ShapeArcSpeed = value; } }
			public MinMaxCurve radiusSpeed { get { return m_System.m_ShapeRadiusSpeed; } set { m_System.m_ShapeRadiusSpeed = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			private readonly ParticleSystem m_System;
			internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_VolEnabled; } set { m_System.m_VolEnabled = value; } }
			public MinMaxCurve x { get { return m_System.m_VolX; } set { m_System.m_VolX = value; } }
			public MinMaxCurve y { get { return m_System.m_VolY; } set { m_System.m_VolY = value; } }
			public MinMaxCurve z { get { return m_System.m_VolZ; } set { m_System.m_VolZ = value; } }
		}

		public struct RotationOverLifetimeModule
		{
			private readonly ParticleSystem m_System;
			internal RotationOverLifetimeModule(ParticleSystem system) { m_System = system; }

			/// <summary>
			/// enabled and separateAxes have no setters in this stub, so both stay false; in Unity
			/// both can be set through the module.
			/// </summary>
			public bool enabled { get { return m_System.m_RolEnabled; } }
			public bool separateAxes { get { return m_System.m_RolSeparateAxes; } }
			public MinMaxCurve x { get { return m_System.m_RolX; } set { m_System.m_RolX = value; } }
			public MinMaxCurve y { get { return m_System.m_RolY; } set { m_System.m_RolY = value; } }
			public MinMaxCurve z { get { return m_System.m_RolZ; } set { m_System.m_RolZ = value; } }
		}

		// Defaults of a new particle system.
		private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
		private MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
		private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
		private MinMaxCurve m_GravityModifier = new MinMaxCurve(0f);
		private Vector3 m_ShapeScale = Vector3.one;
		private float m_ShapeLength = 5f;
		private float m_ShapeMeshScale = 1f;
		private float m_ShapeNormalOffset;
		private float m_ShapeRadius = 1f;
		private float m_ShapeRadiusSpread;
		private MinMaxCurve m_ShapeArcSpeed = new MinMaxCurve(1f);
		private MinMaxCurve m_ShapeRadiusSpeed = new MinMaxCurve(1f);
		private bool m_VolEnabled;
		private MinMaxCurve m_VolX = new MinMaxCurve(0f);
		private MinMaxCurve m_VolY = new MinMaxCurve(0f);
		private MinMaxCurve m_VolZ = new MinMaxCurve(0f);
		private bool m_RolEnabled;
		private bool m_RolSeparateAxes;
		private MinMaxCurve m_RolX = new MinMaxCurve(0f);
		private MinMaxCurve m_RolY = new MinMaxCurve(0f);
		private MinMaxCurve m_RolZ = new MinMaxCurve(45f * Mathf.Deg2Rad);

		private Particle[] m_Particles = new Particle[0];
		private bool m_Playing;
		private bool m_Paused;

		public MainModule main { get { return new MainModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
		public RotationOverLifetimeModule rotationOverLifetime { get { return new RotationOverLifetimeModule(this); } }

		public bool isPlaying { get { return m_Playing; } }
		public bool isPaused { get { return m_Paused; } }
		/// <summary>
		/// Changes only through SetParticles, since nothing is emitted and no particle dies here;
		/// in Unity the count also follows emission and particle lifetime.
		/// </summary>
		public int particleCount { get { return m_Particles.Length; } }

		public void Play() { m_Playing = true; m_Paused = false; }
		public void Pause() { if (m_Playing) { m_Playing = false; m_Paused = true; } }

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_Particles.Length);
			Array.Copy(m_Particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			size = Math.Max(0, Math.Min(size, particles.Length));
			m_Particles = new Particle[size];
			Array.Copy(particles, m_Particles, size);
		}
	}
}
