// Stand-in for the Unity engine: a component attached to a GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner != null ? owner.transform : null; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if( owner != null ) owner.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>() where T : class
		{
			return owner.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return owner.GetComponentsInChildren<T>();
		}

		internal override void DestroyImmediateInternal()
		{
			if( destroyed ) return;
			base.DestroyImmediateInternal();
			Engine.Detach( this );
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if( isEnabled == value ) return;
				isEnabled = value;
				if( owner != null && owner.activeInHierarchy )
				{
					Object.CallMessage( this, value ? "OnEnable" : "OnDisable" );
				}
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Here only the constructor runs; Unity's CreateInstance also calls Awake and OnEnable.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}
}
