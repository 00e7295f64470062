// Stand-in for the Unity engine: keeps the live objects and runs their frames (Awake, OnEnable, Start,
// Update, LateUpdate, camera renders with OnPostRender, OnDisable, OnDestroy). The Player and the tests
// run frames through RunFrame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> behaviours = new List<Component>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<Object> destroyLater = new List<Object>();

		// True while a frame's updates run: Object.Destroy then waits for their end
		internal static bool InFrame { get; private set; }

		internal static void DestroyLater( Object obj )
		{
			if( !destroyLater.Contains( obj ) ) destroyLater.Add( obj );
		}

		// Every GameObject that has not been destroyed, in creation order
		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		internal static void Register( GameObject go )
		{
			objects.Add( go );
		}

		internal static void Unregister( GameObject go )
		{
			objects.Remove( go );
		}

		internal static void Attach( Component c )
		{
			if( !( c is Behaviour ) ) return;
			behaviours.Add( c );
			if( c.gameObject.activeInHierarchy ) Wake( c );
		}

		static void Wake( Component c )
		{
			if( awoken.Add( c ) ) Object.CallMessage( c, "Awake" );
			if( !c.destroyed && ( (Behaviour)c ).enabled && c.gameObject.activeInHierarchy ) Object.CallMessage( c, "OnEnable" );
		}

		internal static void Detach( Component c )
		{
			if( !behaviours.Remove( c ) ) return;
			if( awoken.Contains( c ) )
			{
				if( ( (Behaviour)c ).enabled && c.gameObject.activeInHierarchy ) Object.CallMessage( c, "OnDisable" );
				Object.CallMessage( c, "OnDestroy" );
			}
			awoken.Remove( c );
			started.Remove( c );
		}

		internal static void ActiveChanged( GameObject go, bool active )
		{
			foreach( var c in go.GetComponentsInChildren<Behaviour>( true ) )
			{
				if( !behaviours.Contains( c ) || c.gameObject.activeInHierarchy != active ) continue;
				if( active ) Wake( c );
				else if( c.enabled && awoken.Contains( c ) ) Object.CallMessage( c, "OnDisable" );
			}
		}

		static bool Runs( Component c )
		{
			return !c.destroyed && ( (Behaviour)c ).enabled && c.gameObject.activeInHierarchy;
		}

		// Runs one frame of 1/60 second
		public static void RunFrame()
		{
			Time.Advance();
			InFrame = true;
			var list = behaviours.ToArray();
			foreach( var c in list )
			{
				if( Runs( c ) && started.Add( c ) ) Object.CallMessage( c, "Start" );
			}
			foreach( var c in list )
			{
				if( Runs( c ) && started.Contains( c ) ) Object.CallMessage( c, "Update" );
			}
			foreach( var c in list )
			{
				if( Runs( c ) && started.Contains( c ) ) Object.CallMessage( c, "LateUpdate" );
			}
			InFrame = false;
			foreach( var obj in destroyLater.ToArray() ) Object.DestroyImmediate( obj );
			destroyLater.Clear();
			foreach( var c in behaviours.ToArray() )
			{
				if( c is Camera camera && Runs( c ) && ( camera.targetTexture != null || camera == Camera.main ) ) camera.Render();
			}
			Input.EndFrame();
		}

		// Destroys everything and starts the clock again (between tests)
		public static void Reset()
		{
			foreach( var go in objects.ToArray() )
			{
				if( go.transform.parent == null ) Object.Destroy( go );
			}
			objects.Clear();
			destroyLater.Clear();
			InFrame = false;
			behaviours.Clear();
			awoken.Clear();
			started.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
		}
	}
}
