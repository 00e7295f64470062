// Stand-in for the Unity engine: the base of every engine object; a destroyed object compares equal to null.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// As in Unity, inside a frame the object goes at the end of the frame's updates
		public static void Destroy( Object obj )
		{
			if( (object)obj == null || obj.destroyed ) return;
			if( Engine.InFrame ) Engine.DestroyLater( obj );
			else obj.DestroyImmediateInternal();
		}

		public static void DestroyImmediate( Object obj )
		{
			if( (object)obj == null || obj.destroyed ) return;
			obj.DestroyImmediateInternal();
		}

		internal virtual void DestroyImmediateInternal()
		{
			destroyed = true;
		}

		// Copies the fields of the original into a new object of the same type
		public static T Instantiate<T>( T original ) where T : Object
		{
			var copy = (T)original.MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		static bool IsNull( Object o )
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==( Object x, Object y )
		{
			bool xn = IsNull( x ), yn = IsNull( y );
			if( xn || yn ) return xn && yn;
			return ReferenceEquals( x, y );
		}

		public static bool operator !=( Object x, Object y )
		{
			return !( x == y );
		}

		public static implicit operator bool( Object o )
		{
			return !IsNull( o );
		}

		public override bool Equals( object other )
		{
			if( other == null ) return IsNull( this );
			return ReferenceEquals( this, other );
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		// Calls a method of the given name, private ones included, when the type declares it
		internal static void CallMessage( object target, string method )
		{
			var type = target.GetType();
			while( type != null && type != typeof( Object ) )
			{
				var m = type.GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
				if( m != null )
				{
					// As Unity does, an exception is logged and the next component and frame go on
					try
					{
						m.Invoke( target, null );
					}
					catch( TargetInvocationException e )
					{
						Debug.LogException( e.InnerException );
					}
					return;
				}
				type = type.BaseType;
			}
		}
	}
}
