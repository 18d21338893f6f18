/*
 * Fades a GameObject by finding, through reflection, the first component in its hierarchy that has
 * a public read-write float "alpha" or Color "color" property. It then lerps that value from its
 * starting level to a target. OnEnter performs the lookup and captures the start value, and Update
 * writes the interpolated alpha. The static GetAlpha and SetAlpha helpers repeat the lookup on
 * every call, and throw when nothing matches. Instances are pooled: Get reuses or constructs them,
 * and GiveBack requeues them.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace GarraVel
{
	public class FadeTo : ActionInterval
	{
		public float targetAlpha { get; protected set; }
		public float originalAlpha { get; protected set; }
		
		protected FadeTo( float alpha, float _duration ) : base( _duration )
		{
			targetAlpha = alpha;
		}

		public static FadeTo Get( float alpha, float _duration )
		{
			FadeTo cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( alpha, _duration );
			}
			else
			{
				cachedItem = new FadeTo( alpha, _duration );
			}
			return cachedItem;
		}
		
		public override void Clean()
		{
			base.Clean();
			originalAlpha = 0;
			targetAlpha = 0;
		}
		
		public override bool GiveBack()
		{
			bool result = base.GiveBack();
			if ( result )
			{
				_pool.Enqueue( this );
			}
			return result;
		}
		
		/// <summary>
		/// Scans the hierarchy anew on each call, and throws if no component on the target or its
		/// descendants exposes a usable property.
		/// </summary>
		static public float GetAlpha( GameObject target )
		{
			AlphaProperty prop = TryCacheSetterAndGetter( target );
			if ( prop != null ) return prop.GetAlpha();
			throw new Exception( "Missin alpha or color property in '" + target.name + "''s hierarchy." );
		}

		static public void SetAlpha( GameObject target, float value )
		{
			// Unlike the action, the static helper does not keep the lookup, so each call pays for
			// the reflection scan again.
			AlphaProperty prop = TryCacheSetterAndGetter( target );
			if ( prop != null ) prop.SetAlpha( value );
			else throw new Exception( "Missin alpha or color property in '" + target.name + "''s hierarchy." );
		}
		
		protected void Init( float alpha, float _duration )
		{
			base.Init( _duration ); 
			targetAlpha = alpha;
		}
		
		public override void OnEnter( GameObject newTarget )
		{
			base.OnEnter( newTarget );
			
			// A missing target or property leaves property null, which turns Update into a no-op;
			// the error is logged only in debug builds.
			if ( target == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeTo require game object target." );
				property = null;
				return;
			}
			
			property = TryCacheSetterAndGetter( target );
			if ( property == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeTo require game object with attached component implementing ISprite interface." );
				return;
			}
			
			// The start value is read once here, so later outside changes to alpha during the run
			// are overwritten by the interpolation.
			originalAlpha = property.GetAlpha();
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			if ( property == null ) return;
			// Mathf.Lerp clamps the rate; fading from 0.2 to 1 at rate 0.5 writes 0.6.
			property.SetAlpha( Mathf.Lerp( originalAlpha, targetAlpha, timeRate ) );
		}
		
		/// <summary>
		/// Searches depth first: every component of the object is checked before any child, and
		/// within each component "alpha" wins over "color". The first match anywhere is returned,
		/// or null for a null target or no match.
		/// </summary>
		static private AlphaProperty TryCacheSetterAndGetter( GameObject target )
		{

			if ( target != null )
			{
				Component[] components = target.GetComponents<Component>();
				for ( int i=0, imax=components.Length; i<imax; i++ )
				{
					Component component = components[i];
					if ( component != null )
					{
						Type type = component.GetType();
						// The property must be a public instance member that is readable, writable
						// and exactly float; otherwise the Color fallback is tried on the same
						// component.
						PropertyInfo property = type.GetProperty( "alpha", BindingFlags.Public | BindingFlags.Instance );
						if ( property != null && property.CanRead && property.CanWrite && property.PropertyType == typeof( float ) )
						{
							return new AlphaProperty( component, property, true );
						}
						
						property = type.GetProperty( "color", BindingFlags.Public | BindingFlags.Instance );
						if ( property != null && property.CanRead && property.CanWrite && property.PropertyType == typeof( Color ) )
						{
							return new AlphaProperty( component, property, false );
						}
					}
				}
				
				for ( int i=0, imax=target.transform.childCount; i<imax; i++ )
				{
					Transform child = target.transform.GetChild( i );
					// Children are visited in transform order, and each one's whole subtree is
					// searched before the next sibling is tried.
					if ( child )
					{
						AlphaProperty prop = TryCacheSetterAndGetter( child.gameObject );
						if ( prop != null ) return prop;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Binds one component to the reflected property used to read and write its alpha, with
		/// useAlphaProp telling a float property from a Color property.
		/// </summary>
		private class AlphaProperty
		{
			public Component component;
			public PropertyInfo property;
			public bool useAlphaProp;
			
			public AlphaProperty( Component component, PropertyInfo property, bool useAlphaProp )
			{
				this.component = component;
				this.property = property;
				this.useAlphaProp = useAlphaProp;
			}
			
			public float GetAlpha()
			{
				if ( useAlphaProp ) return (float)property.GetValue( component, null );
				return ( (Color)property.GetValue( component, null ) ).a;
			}
			
			public void SetAlpha( float value )
			{
				// Unity's overloaded null check also catches a destroyed component, so a stale
				// binding is skipped rather than written through.
				if ( component == null ) return;
				if ( useAlphaProp )
				{
					property.SetValue( component, value, null );
					return;
				}
				
				// Color is a struct, so GetValue returns a copy; the alpha is changed on that
				// copy, which must then be written back with SetValue.
				Color color = (Color)property.GetValue( component, null );
				color.a = value;
				property.SetValue( component, color, null );
			}
		}
		
		private AlphaProperty property;
		
		private static PooledQueue<FadeTo> _pool = new PooledQueue<FadeTo>();		
	}
}
