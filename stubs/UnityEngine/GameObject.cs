// Stand-in for the Unity engine: a GameObject with its components, its transform and its active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform trans;
		bool activeSelfValue = true;

		public GameObject() : this( "New Game Object" )
		{
		}

		public GameObject( string name )
		{
			this.name = name;
			trans = new Transform();
			trans.owner = this;
			components.Add( trans );
			Engine.Register( this );
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return trans; } }
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in the project's
		/// tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if( destroyed || !activeSelfValue ) return false;
				var parent = trans.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			if( typeof( T ) == typeof( Transform ) ) return trans as T;
			if( typeof( RectTransform ).IsAssignableFrom( typeof( T ) ) )
			{
				if( trans is RectTransform ) return trans as T;
				// A RectTransform takes the place of the plain Transform
				var rect = new T() as RectTransform;
				rect.owner = this;
				trans.MoveTo( rect );
				components[components.IndexOf( trans )] = rect;
				trans = rect;
				return rect as T;
			}
			// [RequireComponent] and [DisallowMultipleComponent] are not checked here, unlike
			// Unity, which honours both when adding a component.
			var component = new T();
			component.owner = this;
			components.Add( component );
			Engine.Attach( component );
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach( var c in components )
			{
				if( !c.destroyed && c is T found ) return found;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			var list = new List<T>();
			foreach( var c in components )
			{
				if( !c.destroyed && c is T found ) list.Add( found );
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) where T : class
		{
			var list = new List<T>();
			Collect( this, list, includeInactive );
			return list.ToArray();
		}

		static void Collect<T>( GameObject go, List<T> list, bool includeInactive ) where T : class
		{
			if( !includeInactive && !go.activeInHierarchy ) return;
			list.AddRange( go.GetComponents<T>() );
			foreach( var child in go.trans.children )
			{
				Collect( child.gameObject, list, includeInactive );
			}
		}

		public void SetActive( bool value )
		{
			if( activeSelfValue == value ) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			bool after = activeInHierarchy;
			if( before != after ) Engine.ActiveChanged( this, after );
		}

		// Sends a message to every component of this object
		internal void SendMessageInternal( string methodName )
		{
			foreach( var c in components.ToArray() )
			{
				if( !c.destroyed ) CallMessage( c, methodName );
			}
		}

		/// <summary>
		/// Only whole names are matched here; Unity's GameObject.Find also reads a name containing
		/// '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find( string name )
		{
			foreach( var go in Engine.Objects )
			{
				if( go.name == name && go.activeInHierarchy ) return go;
			}
			return null;
		}

		internal override void DestroyImmediateInternal()
		{
			if( destroyed ) return;
			foreach( var child in trans.children.ToArray() )
			{
				child.gameObject.DestroyImmediateInternal();
			}
			foreach( var c in components.ToArray() )
			{
				c.DestroyImmediateInternal();
			}
			base.DestroyImmediateInternal();
			trans.SetParentInternal( null );
			Engine.Unregister( this );
		}
	}
}
