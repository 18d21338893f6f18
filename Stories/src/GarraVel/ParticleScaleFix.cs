/*
 * Scales a ParticleSystem's start size, start speed, gravity modifier and shape dimensions in step
 * with its transform's scale relative to designedGlobalScale. Awake caches the authored values
 * once, registers the component in a shared static set and applies scaling right away. After that,
 * Start and any change in the main camera's pixel size reach Fix through Toggle. Fix always
 * multiplies the cached originals, not the current values, so repeated rescales don't compound. It
 * also rescales particles that are already alive, by the ratio of the new relative scale to the
 * previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
	[RequireComponent( typeof( ParticleSystem ) )]
	public class ParticleScaleFix : MonoBehaviour
	{
		private static HashSet<ParticleScaleFix> objects;

		/// <summary>
		/// Reference scale at which the authored values are correct: relScale = current scale /
		/// designedGlobalScale, so Fix throws when this is zero or near it.
		/// </summary>
		public float designedGlobalScale;

		private ParticleSystem particles;
		private ParticleSystem.MainModule main;
		private Transform _tr;

		/// <summary>
		/// Cached in Awake before any scaling; Fix writes back these originals times relScale, so
		/// they must never be overwritten with scaled values.
		/// </summary>
		private ParticleSystem.MinMaxCurve startSize;
		private float startSizeCurveMultiplier;
		private float startSizeConstant;
		private float startSizeConstantMin;
		private float startSizeConstantMax;

		private ParticleSystem.MinMaxCurve startSpeed;
		private float startSpeedCurveMultiplier;
		private float startSpeedConstant;
		private float startSpeedConstantMin;
		private float startSpeedConstantMax;

		private ParticleSystem.MinMaxCurve gravityModifier;
		private float gravityModifierCurveMultiplier;
		private float gravityModifierConstant;
		private float gravityModifierConstantMin;
		private float gravityModifierConstantMax;

		/// <summary>
		/// Shape module handle and its authored dimensions; assigning the handle's properties
		/// updates the live system, which is why Fix writes through it directly.
		/// </summary>
		private ParticleSystem.ShapeModule shape;
		private Vector3 shapeBox;
		private ParticleSystem.MinMaxCurve shapeArcSpeed;
		private ParticleSystem.MinMaxCurve shapeRadiusSpeed;
		private float shapeArcSpeedMultiplier;
		private float shapeRadiusSpeedMultiplier;
		private float shapeLength;
		private float shapeMeshScale;
		private float shapeNormalOffset;
		private float shapeRadius;
		private float shapeRadiusSpread;

		/// <summary>
		/// Last scale applied by Fix; it is zero until the first pass, which sets it equal to the
		/// current scale so live particles get a factor of 1.
		/// </summary>
		private float ps;
		/// <summary>
		/// Both start at zero, so the first Update that finds a camera always calls Toggle.
		/// </summary>
		private int prevWidth;
		private int prevHeight;

		/// <summary>
		/// Choose which transform scale GetScale reads; any combination not listed there falls back
		/// to lossyScale.
		/// </summary>
		public bool rootScale = true;
		public bool localScale = true;
		public bool indirectScale = true;

		/// <summary>
		/// Polls the camera size every frame; Fix only does work when GetScale differs from ps, so
		/// a resize without a scale change costs one comparison.
		/// </summary>
		private void Update()
		{
			var camera = Camera.main;
			var newWidth = camera.pixelWidth;
			var newHeight = camera.pixelHeight;
			if( prevWidth != newWidth || prevHeight != newHeight )
			{
				prevWidth = newWidth;
				prevHeight = newHeight;
				Toggle();
			}
		}

		/// <summary>
		/// Reads only the x component, so a non-uniform scale is judged by its x axis. Example:
		/// root localScale 2 and own localScale 0.5, with rootScale and localScale on and
		/// indirectScale off, give 2 * 0.5 = 1 and ignore any parents in between. Returns 1 while
		/// no transform is cached.
		/// </summary>
		public float GetScale()
		{
			if( _tr )
			{
				return rootScale == true && localScale == true && indirectScale == true ? _tr.lossyScale.x :
						rootScale == true && localScale == true && indirectScale == false ? _tr.root.localScale.x * _tr.localScale.x :
						rootScale == true && localScale == false && indirectScale == false ? _tr.root.localScale.x :
						rootScale == false && localScale == true && indirectScale == false ? _tr.localScale.x :
						_tr.lossyScale.x;
			}
			return 1;
		}

		/// <summary>
		/// Must run before any Fix, which reads the modules and originals cached here.
		/// </summary>
		private void Awake()
		{
			particles = GetComponent<ParticleSystem>();
			main = particles.main;
			_tr = transform;
			
			startSize = main.startSize;
			startSizeCurveMultiplier = startSize.curveMultiplier;
			startSizeConstant = startSize.constant;
			startSizeConstantMin = startSize.constantMin;
			startSizeConstantMax = startSize.constantMax;

			startSpeed = main.startSpeed;
			startSpeedCurveMultiplier = startSpeed.curveMultiplier;
			startSpeedConstant = startSpeed.constant;
			startSpeedConstantMin = startSpeed.constantMin;
			startSpeedConstantMax = startSpeed.constantMax;

			gravityModifier = main.gravityModifier;
			gravityModifierCurveMultiplier = gravityModifier.curveMultiplier;
			gravityModifierConstant = gravityModifier.constant;
			gravityModifierConstantMin = gravityModifier.constantMin;
			gravityModifierConstantMax = gravityModifier.constantMax;

			shape = particles.shape;
			shapeBox = shape.scale;
			shapeLength = shape.length;
			shapeMeshScale = shape.meshScale;
			shapeNormalOffset = shape.normalOffset;
			shapeRadius = shape.radius;

			shapeArcSpeed = shape.arcSpeed;
			shapeRadiusSpeed = shape.radiusSpeed;
			shapeArcSpeedMultiplier = shapeArcSpeed.curveMultiplier;
			shapeRadiusSpeedMultiplier = shapeRadiusSpeed.curveMultiplier;

			shapeRadiusSpread = shape.radiusSpread;
			
			// Registering here lets StaticToggle reach every live instance.
			if( objects == null || objects.Count == 0 )
			{
				objects = new HashSet<ParticleScaleFix>();
			}
			objects.Add( this );
			// Applies scaling immediately, so Start's Fix usually finds scale equal to ps and does
			// nothing.
			Toggle();
		}

		private void Start()
		{
			Fix();
		}

		/// <summary>
		/// Unregisters the component so StaticToggle no longer reaches it.
		/// </summary>
		private void OnDestroy()
		{
			particles = null;
			if( objects != null )
			{
				objects.Remove( this );
			}
			if( objects != null && objects.Count == 0 )
			{
			}
		}

		private void Toggle()
		{
			Fix();
		}

		private static void StaticToggle()
		{
			foreach( var o in objects )
			{
				o.Toggle();
			}
		}

		/// <summary>
		/// Example: designedGlobalScale 2, scale changing from 2 to 4 gives relScale 2 and
		/// prevRelScale 1. A constant start size of 0.5 becomes 1, and live particles have their
		/// size, velocity and position doubled.
		/// </summary>
		private void Fix()
		{
			var scale = GetScale();
			// Exact comparison: any change in scale, however small, triggers a full rewrite.
			if( scale != ps )
			{
				if( MathUtils.IsZeroOrEpsilon( designedGlobalScale ) )
				{
					throw new DivideByZeroException( "designedGlobalScale is zero. " + GameObjectExtensions.GetNamePath(this) );
				}
				// A zero scale is replaced by the reference scale, giving relScale 1 rather than
				// shrinking the effect to nothing.
				if( MathUtils.IsZeroOrEpsilon( scale ) )
				{
					scale = designedGlobalScale;
				}
				if( MathUtils.IsZeroOrEpsilon( ps ) )
				{
					ps = scale;
				}
				var relScale = scale / designedGlobalScale;
				var prevRelScale = ps / designedGlobalScale;
				ps = scale;
				// MinMaxCurve is a struct copy, so only the field used by its mode is scaled and
				// the copy is assigned back to main. Curve modes scale curveMultiplier and keep
				// the curve's shape.
				switch( startSize.mode )
				{
					case ParticleSystemCurveMode.Constant:
						startSize.constant = startSizeConstant * relScale;
						break;
					case ParticleSystemCurveMode.TwoConstants:
						startSize.constantMin = startSizeConstantMin * relScale;
						startSize.constantMax = startSizeConstantMax * relScale;
						break;
					case ParticleSystemCurveMode.TwoCurves:
					case ParticleSystemCurveMode.Curve:
						startSize.curveMultiplier = startSizeCurveMultiplier * relScale;
						break;
				}
				main.startSize = startSize;
				switch( startSpeed.mode )
				{
					case ParticleSystemCurveMode.Constant:
						startSpeed.constant = startSpeedConstant * relScale;
						break;
					case ParticleSystemCurveMode.TwoConstants:
						startSpeed.constantMin = startSpeedConstantMin * relScale;
						startSpeed.constantMax = startSpeedConstantMax * relScale;
						break;
					case ParticleSystemCurveMode.TwoCurves:
					case ParticleSystemCurveMode.Curve:
						startSpeed.curveMultiplier = startSpeedCurveMultiplier * relScale;
						break;
				}
				main.startSpeed = startSpeed;
				switch( gravityModifier.mode )
				{
					case ParticleSystemCurveMode.Constant:
						gravityModifier.constant = gravityModifierConstant * relScale;
						break;
					case ParticleSystemCurveMode.TwoConstants:
						gravityModifier.constantMin = gravityModifierConstantMin * relScale;
						gravityModifier.constantMax = gravityModifierConstantMax * relScale;
						break;
					case ParticleSystemCurveMode.TwoCurves:
					case ParticleSystemCurveMode.Curve:
						gravityModifier.curveMultiplier = gravityModifierCurveMultiplier * relScale;
						break;
				}
				main.gravityModifier = gravityModifier;
				shape.scale = shapeBox * relScale;
				shape.length = shapeLength * relScale;
				shape.meshScale = shapeMeshScale * relScale;
				shape.normalOffset = shapeNormalOffset * relScale;
				shape.radius = shapeRadius * relScale;
				// arcSpeed and radiusSpeed are MinMaxCurve copies: only their multipliers change,
				// and they must be reassigned to the shape module.
				shapeArcSpeed.curveMultiplier = shapeArcSpeedMultiplier * relScale;
				shapeRadiusSpeed.curveMultiplier = shapeRadiusSpeedMultiplier * relScale;
				shape.arcSpeed = shapeArcSpeed;
				shape.radiusSpeed = shapeRadiusSpeed;
				// The factor is relative to what was last applied. Going from relScale 2 back to 1
				// halves sizes, velocities and positions, and positions scale about the coordinate
				// origin. The system is paused while particles are read and written, and it
				// resumes only if it was running before.
				if( particles.isPlaying )
				{
					var isPaused = particles.isPaused;
					if( !isPaused )
					{
						particles.Pause();
					}
					// The buffer is sized to the current count; GetParticles returns how many were
					// copied, and that number bounds both the loop and SetParticles.
					var pparticles = new ParticleSystem.Particle[particles.particleCount];
					var partCount = particles.GetParticles( pparticles );
					for( var j = 0; j < partCount; j++ )
					{
						var pp = pparticles[j];
						pp.size *= relScale / prevRelScale;
						pp.velocity *= relScale / prevRelScale;
						pp.position *= relScale / prevRelScale;
						pparticles[j] = pp;
					}
					particles.SetParticles( pparticles, partCount );
					if( !isPaused )
					{
						particles.Play();
					}
				}
			}
		}
	}
}
