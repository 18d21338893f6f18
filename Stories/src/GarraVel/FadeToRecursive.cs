/*
 * Fades a GameObject and its descendants together by collecting, through reflection, a float
 * "alpha" or Color "color" accessor for the object and for each descendant, then driving every one
 * of them to the same interpolated alpha. OnEnter builds the list unless alphaProperties already
 * holds one, takes the start value from the first entry, and OnExit clears the list so the next
 * run rescans. The static GetAlpha and SetAlpha helpers offer the same lookup outside an action.
 * Get and GiveBack recycle instances through a static pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Reflection;

namespace GarraVel
{
	public class FadeToRecursive : ActionInterval
	{
		public float targetAlpha { get; protected set; }
		public float originalAlpha { get; protected set; }
		
		protected FadeToRecursive( float alpha, float _duration ) : base( _duration )
		{
			targetAlpha = alpha;
		}

		public static FadeToRecursive Get( float alpha, float _duration )
		{
			FadeToRecursive cachedItem = null;
			if ( _pool.Count > 0 )
			{
				cachedItem = _pool.Dequeue();
				cachedItem.Init( alpha, _duration );
			}
			else
			{
				cachedItem = new FadeToRecursive( alpha, _duration );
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
		/// Reads only the first match found in the hierarchy, and throws if there is none.
		/// </summary>
		static public float GetAlpha( GameObject target )
		{
			AlphaProperty prop = TryCacheSetterAndGetter( target );
			if ( prop != null ) return prop.GetAlpha();
			throw new Exception( "Missin alpha or color property in '" + target.name + "''s hierarchy." );
		}
		
		static public void SetAlpha( GameObject target, float value )
		{
			// Passing null makes the overload scan the hierarchy itself.
			SetAlpha( target, value, null );
		}
		
		static public void SetAlpha( GameObject target, float value, List<AlphaProperty> alphaProperties )
		{
			// A caller can pass a list cached from TryCacheSettersAndGetters to avoid rescanning;
			// an empty list, or a hierarchy with no matches, changes nothing.
			if ( alphaProperties == null ) alphaProperties = TryCacheSettersAndGetters( target );
			if ( alphaProperties != null && alphaProperties.Count > 0 )
			{
				for ( int i=0, imax=alphaProperties.Count; i<imax; i++ )
				{
					AlphaProperty prop = alphaProperties[ i ];
					if ( prop != null ) prop.SetAlpha( value );
				}
			}
		}

		protected void Init( float alpha, float _duration )
		{
			base.Init( _duration ); 
			targetAlpha = alpha;
		}
		
		public override void OnEnter( GameObject newTarget )
		{
			base.OnEnter( newTarget );
			
			if ( target == null )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeToRecursive require game object target." );
				alphaProperties = null;
				return;
			}
			
			// A list assigned to the public field before the action starts is used as is, and the
			// scan runs only when no list is present.
			if ( alphaProperties == null ) alphaProperties = TryCacheSettersAndGetters( target );
			if ( alphaProperties == null || alphaProperties.Count == 0 )
			{
				if ( Debug.isDebugBuild ) Debug.LogError( "FadeToRecursive require game object with attached component implementing ISprite interface." );
				return;
			}
			
			// Only the first entry's alpha is sampled, so objects that started at different alphas
			// all follow this one value from the first Update.
			originalAlpha = alphaProperties[ 0 ].GetAlpha();;
		}
		
		public override void OnExit()
		{
			// Clearing the list forces the next OnEnter to rescan, so a pooled instance does not
			// keep references into an old hierarchy.
			alphaProperties = null;
			base.OnExit();
		}
		
		public override void Update( float timeRate )
		{
			base.Update( timeRate );
			
			// A missing target or an empty list makes the update a no-op, after the base update
			// has already run.
			if ( alphaProperties == null || alphaProperties.Count == 0 ) return;
			
			float alpha = Mathf.Lerp( originalAlpha, targetAlpha, timeRate );
			// Mathf.Lerp clamps the rate; from 1 to 0 at rate 0.4, every property gets 0.6.
			foreach ( AlphaProperty prop in alphaProperties ) prop.SetAlpha( alpha );
		}
		
		/// <summary>
		/// Visits the target and then each descendant recursively, appending into one shared list.
		/// A GameObject with no matching component of its own contributes the first match found
		/// beneath it, because the single-object search descends into children.
		/// </summary>
		static public List<AlphaProperty> TryCacheSettersAndGetters( GameObject target, List<AlphaProperty> list = null )
		{
			if ( list == null ) list = new List<AlphaProperty>();

			AlphaProperty prop = TryCacheSetterAndGetter( target );
			if ( prop != null ) list.Add( prop );

			foreach ( Transform child in target.transform ) TryCacheSettersAndGetters( child.gameObject, list );
			return list;
		}
		
		/// <summary>
		/// Depth-first search that checks all of the object's components, "alpha" before "color" on
		/// each one, before moving into its children. It returns the first match, or null for a
		/// null target or no match.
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
						// The property must be public, instance, readable, writable and exactly of
						// type float; otherwise "color" is tried on the same component.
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
		/// Public so callers can hold the list returned by TryCacheSettersAndGetters and pass it
		/// back to SetAlpha. It pairs a component with its reflected accessor, and useAlphaProp
		/// marks a float property rather than a Color.
		/// </summary>
		public class AlphaProperty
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
				// Unity's null comparison also treats destroyed components as null, so entries
				// whose objects were destroyed are skipped.
				if ( component == null ) return;
				if ( useAlphaProp )
				{
					property.SetValue( component, value, null );
					return;
				}
				
				// The Color comes back as a boxed copy, so the alpha edit only takes effect once
				// it is written back with SetValue.
				Color color = (Color)property.GetValue( component, null );
				color.a = value;
				property.SetValue( component, color, null );
			}
		}
		
		public List<AlphaProperty> alphaProperties;
		
		private static PooledQueue<FadeToRecursive> _pool = new PooledQueue<FadeToRecursive>();		
	}
}
