// Stand-in for the Unity engine: a camera holds its settings and draws nothing; Render clears its target
// texture to the background colour and sends OnPostRender to its GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// Every camera made so far, in creation order; destroyed ones are dropped when main is asked for
		static readonly List<Camera> cameras = new List<Camera>();

		float? aspectValue;

		public Camera()
		{
			cameras.Add( this );
		}

		// The first live, enabled camera on an active GameObject tagged "MainCamera"
		public static Camera main
		{
			get
			{
				cameras.RemoveAll( c => c == null );
				foreach( var c in cameras )
				{
					if( c.isActiveAndEnabled && c.gameObject.tag == "MainCamera" ) return c;
				}
				return null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color( 0.19f, 0.3f, 0.47f, 0f );
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect( 0f, 0f, 1f, 1f );
		public RenderTexture targetTexture { get; set; }

		// Width over height of the target unless set
		public float aspect
		{
			get
			{
				if( aspectValue.HasValue ) return aspectValue.Value;
				if( targetTexture != null && targetTexture.height > 0 ) return (float)targetTexture.width / targetTexture.height;
				return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			}
			set { aspectValue = value; }
		}

		// Takes over the other camera's settings and its place and rotation
		public void CopyFrom( Camera other )
		{
			if( other == null ) throw new ArgumentNullException( "other" );
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			cullingMask = other.cullingMask;
			rect = other.rect;
			targetTexture = other.targetTexture;
			aspectValue = other.aspectValue;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		public void Render()
		{
			if( targetTexture != null && clearFlags == CameraClearFlags.SolidColor )
			{
				targetTexture.contents = backgroundColor;
			}
			gameObject.SendMessageInternal( "OnPostRender" );
		}
	}
}
