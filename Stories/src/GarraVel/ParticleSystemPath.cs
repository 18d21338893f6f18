/*
 * Makes a ParticleSystem's particles travel along a polyline of transforms. InitializePath sets
 * start speed to zero and start lifetime to the summed segment length. It then builds
 * velocity-over-lifetime curves whose values are unit segment directions, keyed by normalized
 * distance along the path. Initialize, also on the inspector context menu, first fetches the
 * particle system in case Awake hasn't run, because nothing else calls InitializePath.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarraVel
{
	[RequireComponent( typeof( ParticleSystem ) )]
	public class ParticleSystemPath : MonoBehaviour
	{
		/// <summary>
		/// Lower bound on the fraction of lifetime used for each direction change, so bands never
		/// shrink to zero on very long paths.
		/// </summary>
		private const float minSlope = 0.001f;

		/// <summary>
		/// When the first and last entries are the same transform, the path is treated as a closed
		/// loop.
		/// </summary>
		public List<Transform> path;
		/// <summary>
		/// World-distance width of the blend between two segment directions; it is divided by the
		/// total length to become a fraction of lifetime.
		/// </summary>
		public float slope = 1;
		public bool multiplyRotationOverLifetime = true;
		public ParticleSystem ps { get; private set; }

		private void Awake()
		{
			ProvideParticleSystem();
		}

		private void ProvideParticleSystem()
		{
			if( !ps )
			{
				ps = GetComponent<ParticleSystem>();
			}
		}

		/// <summary>
		/// Does nothing for fewer than two points. Example: points (0,0,0), (3,0,0), (3,4,0) give
		/// lengths 3 and 4 and a total of 7. The key at 0 holds +X. With slope 1, radius is 1/7 and
		/// diam is 1/14, so the direction blends to +Y between 3/7 - 1/14 and 3/7 + 1/14. The key
		/// at 1 holds +Y.
		/// </summary>
		private void InitializePath()
		{
			if( path.Count > 1 )
			{
				var cycle = path[0] == path[path.Count - 1];
				var diffs = new List<Vector3>( path.Count - 1 );
				var lengths = new List<float>( path.Count - 1 );
				var totalLength = 0.0f;
				for( int i = 0, max = path.Count - 1; i < max; i++ )
				{
					var t1 = path[i];
					var t2 = path[i + 1];
					var diff = t2.position - t1.position;
					var diffLen = diff.magnitude;
					totalLength += diffLen;
					diffs.Add( diff );
					lengths.Add( diffLen );
				}
				var main = ps.main;
				var startSpeed = main.startSpeed;
				startSpeed.mode = ParticleSystemCurveMode.Constant;
				startSpeed.constant = 0;
				main.startSpeed = startSpeed;
				var startLifetime = main.startLifetime;
				startLifetime.mode = ParticleSystemCurveMode.Constant;
				startLifetime.constant = totalLength;
				main.startLifetime = startLifetime;
				var vol = ps.velocityOverLifetime;
				vol.enabled = true;
				var volX = vol.x;
				var volY = vol.y;
				var volZ = vol.z;
				volX.mode = ParticleSystemCurveMode.Curve;
				volY.mode = ParticleSystemCurveMode.Curve;
				volZ.mode = ParticleSystemCurveMode.Curve;
				var curveX = volX.curve;
				var curveY = volY.curve;
				var curveZ = volZ.curve;
				// Fallback when the module has no curve; its keys are cleared below anyway.
				if( curveX == null ) curveX = AnimationCurve.Linear( 0, -1, 1, 1 );
				if( curveY == null ) curveY = AnimationCurve.Linear( 0, -1, 1, 1 );
				if( curveZ == null ) curveZ = AnimationCurve.Linear( 0, -1, 1, 1 );
				var prevDiff = diffs[0].normalized;
				var last = path[path.Count - 1].position - path[0].position;
				if( cycle )
				{
					totalLength += last.magnitude;
				}
				last = last.normalized;
				var inSlope = 0.0f;
				var outSlope = 0.0f;
				// pos is the normalized distance where the current segment ends, the centre of the
				// next direction-change band.
				var pos = lengths[0] / totalLength;
				var radius = Mathf.Max( slope / totalLength, minSlope );
				var diam = radius * 0.5f;
				// Clearing keys keeps repeated Initialize calls from piling keys onto the module's
				// existing curves.
				curveX.keys = new Keyframe[0];
				curveY.keys = new Keyframe[0];
				curveZ.keys = new Keyframe[0];
				// For a loop, the curves start and end on the same value and reach the first
				// segment's direction at diam.
				if( cycle )
				{
					curveX.AddKey( new Keyframe( 0, last.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( 0, last.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( 0, last.z, inSlope, outSlope ) );

					curveX.AddKey( new Keyframe( diam, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( diam, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( diam, prevDiff.z, inSlope, outSlope ) );
				}
				else
				{
					curveX.AddKey( new Keyframe( 0, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( 0, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( 0, prevDiff.z, inSlope, outSlope ) );
				}
				// Each inner vertex adds two keys: the old direction at pos - diam and the new one
				// at pos + diam. With zero tangents, the value eases between them.
				for( int i1 = 1, max1 = diffs.Count - 1; i1 <= max1; i1++ )
				{
					var locInSlope = pos - diam;
					var locOutSlope = pos + diam;
					pos += lengths[i1] / totalLength;
					curveX.AddKey( new Keyframe( locInSlope, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( locInSlope, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( locInSlope, prevDiff.z, inSlope, outSlope ) );

					prevDiff = diffs[i1].normalized;
					curveX.AddKey( new Keyframe( locOutSlope, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( locOutSlope, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( locOutSlope, prevDiff.z, inSlope, outSlope ) );
				}
				if( cycle )
				{
					curveX.AddKey( new Keyframe( 1 - diam, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( 1 - diam, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( 1 - diam, prevDiff.z, inSlope, outSlope ) );

					curveX.AddKey( new Keyframe( 1, last.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( 1, last.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( 1, last.z, inSlope, outSlope ) );
				}
				else
				{
					curveX.AddKey( new Keyframe( 1, prevDiff.x, inSlope, outSlope ) );
					curveY.AddKey( new Keyframe( 1, prevDiff.y, inSlope, outSlope ) );
					curveZ.AddKey( new Keyframe( 1, prevDiff.z, inSlope, outSlope ) );
				}
				// The module and its curves are struct copies; the edited copies must be written
				// back for the system to use them.
				volX.mode = ParticleSystemCurveMode.Curve;
				volY.mode = ParticleSystemCurveMode.Curve;
				volZ.mode = ParticleSystemCurveMode.Curve;
				volX.curve = curveX;
				volY.curve = curveY;
				volZ.curve = curveZ;
				vol.x = volX;
				vol.y = volY;
				vol.z = volZ;
				if( multiplyRotationOverLifetime )
				{
					// Rotation rates are multiplied by the path length. x and y change only with
					// separateAxes; z always changes, because it is the single axis otherwise.
					var rol = ps.rotationOverLifetime;
					if( rol.enabled == true )
					{
						if( rol.separateAxes == true )
						{
							rol.x = ScaleMinMaxCurve( rol.x, totalLength );
							rol.y = ScaleMinMaxCurve( rol.y, totalLength );
						}
						rol.z = ScaleMinMaxCurve( rol.z, totalLength );
					}
				}
			}
		}

		/// <summary>
		/// Multiplies constant and constantMin for the constant modes, or curveMultiplier for the
		/// curve modes, and returns the edited copy because MinMaxCurve is a struct.
		/// </summary>
		private ParticleSystem.MinMaxCurve ScaleMinMaxCurve( ParticleSystem.MinMaxCurve curve, float scale )
		{
			switch( curve.mode )
			{
				case ParticleSystemCurveMode.Constant:
				case ParticleSystemCurveMode.TwoConstants:
					curve.constant *= scale;
					curve.constantMin *= scale;
					break;
				case ParticleSystemCurveMode.TwoCurves:
				case ParticleSystemCurveMode.Curve:
					curve.curveMultiplier *= scale;
					break;
			}
			return curve;
		}

		[ContextMenu( "Initialize" )]
		public void Initialize()
		{
			ProvideParticleSystem();
			InitializePath();
		}
	}
}
