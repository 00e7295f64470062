// Stand-in for the Unity engine: the hierarchy and local/world transforms of a GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent( value, true ); }
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }

		public Transform GetChild( int index )
		{
			// In this stub, an index out of range throws the list's ArgumentOutOfRangeException,
			// where Unity throws a UnityException.
			return children[index];
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS( localPosition, localRotation, localScale );
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Conjugate( parentTransform.rotation ) * value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				// Scales are multiplied axis by axis with no regard to rotation, unlike Unity,
				// whose lossyScale is read from the world matrix and so changes when a parent is
				// rotated against a non-uniform scale.
				if( parentTransform == null ) return localScale;
				var p = parentTransform.lossyScale;
				return new Vector3( p.x * localScale.x, p.y * localScale.y, p.z * localScale.z );
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint3x4( localPosition ); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint( value ); }
		}

		public Vector3 InverseTransformPoint( Vector3 world )
		{
			var local = parentTransform == null ? world : parentTransform.InverseTransformPoint( world );
			var v = Conjugate( localRotation ) * ( local - localPosition );
			return new Vector3( Divide( v.x, localScale.x ), Divide( v.y, localScale.y ), Divide( v.z, localScale.z ) );
		}

		static float Divide( float a, float b )
		{
			return b == 0 ? 0 : a / b;
		}

		static Quaternion Conjugate( Quaternion q )
		{
			return new Quaternion( -q.x, -q.y, -q.z, q.w );
		}

		public void SetParent( Transform newParent )
		{
			SetParent( newParent, true );
		}

		public void SetParent( Transform newParent, bool worldPositionStays )
		{
			var worldPos = position;
			var worldRot = rotation;
			var worldScale = lossyScale;
			bool before = gameObject.activeInHierarchy;
			SetParentInternal( newParent );
			if( worldPositionStays )
			{
				position = worldPos;
				rotation = worldRot;
				var p = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3( Divide( worldScale.x, p.x ), Divide( worldScale.y, p.y ), Divide( worldScale.z, p.z ) );
			}
			bool after = gameObject.activeInHierarchy;
			if( before != after ) Engine.ActiveChanged( gameObject, after );
		}

		internal void SetParentInternal( Transform newParent )
		{
			if( parentTransform != null ) parentTransform.children.Remove( this );
			parentTransform = newParent;
			if( newParent != null ) newParent.children.Add( this );
		}

		// Hands position, children and parent over to a transform that replaces this one
		internal void MoveTo( Transform other )
		{
			other.localPosition = localPosition;
			other.localRotation = localRotation;
			other.localScale = localScale;
			foreach( var child in children.ToArray() ) child.SetParentInternal( other );
			var p = parentTransform;
			if( p != null )
			{
				int index = p.children.IndexOf( this );
				p.children[index] = other;
				other.parentTransform = p;
				parentTransform = null;
			}
		}

		public Transform Find( string n )
		{
			Transform current = this;
			foreach( var part in n.Split( '/' ) )
			{
				Transform found = null;
				foreach( var child in current.children )
				{
					if( child.name == part ) { found = child; break; }
				}
				if( found == null ) return null;
				current = found;
			}
			return current;
		}

		public void SetSiblingIndex( int index )
		{
			// A root transform keeps its place in this stub, unlike Unity, which reorders it among
			// the root objects of its scene.
			if( parentTransform == null ) return;
			var list = parentTransform.children;
			list.Remove( this );
			list.Insert( System.Math.Clamp( index, 0, list.Count ), this );
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2( 0.5f, 0.5f );
		public Vector2 anchorMax { get; set; } = new Vector2( 0.5f, 0.5f );
		public Vector2 pivot { get; set; } = new Vector2( 0.5f, 0.5f );
		public Vector2 sizeDelta { get; set; } = new Vector2( 100, 100 );
	}
}
