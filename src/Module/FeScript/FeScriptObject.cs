/*
 * Holds one FeScript object's script-side state (Status) and its link to a displayed layer object
 * (csObject). SetInitializeParam reads a row of definition columns, Initialize pushes Status to
 * csObject, and derived classes create csObject first. Per frame, ExecMotion advances or polls the
 * motion and copies the moved state back into Status. Parent and child links are kept on both
 * sides so that Dispose can cut them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Status;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript のオブジェクトの基本. BASE と VIEW はこのまま使う.
	/// Status はスクリプトが決めた状態で、ApplyStatus で表示物 (csObject) に渡す.
	/// </summary>
	public class FeScriptObject
	{
		/// <summary>
		/// Derived classes set their own type in their constructor; base objects keep BASE.
		/// </summary>
		public enum ObjectType
		{
			BASE, CIMAGE, IMAGE, CPLANE, PLANE, VIEW, BUTTON, DRAW, WIPE, SOUND, SNDTABLE, PANEL, SAVEPANEL,
			SCROLL, SCROLL2, SLIDER, BGTABLE, BGTABLE2, CHTABLE, CHTABLE2, CHTABLE3, STRING, IMGWND, PARTICLE,
			LOGSTRING, DIFIMAGE, RDRAW, RWIPE, NUMIMG, NVSTRING, WBREAK, RWMOS, RFMOS, M2PLANE, STRTABLE,
			FILELIST, EFKPLANE, STRINGUTF8, LOGSTRINGUTF8, NVSTRINGUTF8, VIEWPORT, _BGBUTTON_,
		}

		//	定義の列. 0x10000 以上は "ID.n" の列
		public enum InitializeHead
		{
			/// <summary>
			/// Column kinds; each derived class picks out the ones it needs.
			/// </summary>
			UNKOWN, FILE, POSISION, PLANE, BLEND, PARENT, BASE, SIZE, VRAM, IDN, PRI, DISP, ENABLE, DEF, COLOR,
			STYPE, CHANNEL, KEY_U, KEY_D, KEY_L, KEY_R, POS2, SIZE2, PRI_P, TYPE, KEYBLOCK, TABLE, SGROUP, SYSKEY,
			MASK, COUNT, BTYPE, DIV, EXPOS, DIRECTPATH, VIEWPORT, ID, GROUP,
		}

		//	定義の一つの値 (列の種類で使うものが決まる)
		public class InitializeParam
		{
			public int paramInt;
			public string paramString;
			public Vector2 paramVector2;
			public FeScriptObject paramObject;
			public bool paramBool;
			public Color32 paramColor;
			public Vector3Int paramInt3;
		}

		public FeScriptObjectManager objectManager { get; private set; }
		/// <summary>
		/// Read through objectManager, so it needs a non-null manager.
		/// </summary>
		public FeScriptPlayer scriptPlayer => objectManager.scriptPlayer;

		public ObjectType objectType { get; protected set; } = ObjectType.BASE;
		public int objectID { get; private set; }
		//	名前と配列の番号、"名前[番号]"
		public string objectName { get; private set; }
		public int objectDim { get; private set; }
		/// <summary>
		/// For example, SetObjectName("btn", 3) gives "btn[3]". The name is null until
		/// SetObjectName is called.
		/// </summary>
		public string finalObjectName { get; private set; }

		public CommonVisualStatus Status { get; } = new CommonVisualStatus();

		//	モーションと状態を渡す表示物
		protected CsLayerBase csObject;

		public bool isDestroy;
		//	親オブジェクトに対して置くか
		protected bool isAttachParent;
		//	モーションを始めるまでのフレーム
		protected int motDelay;

		private FeScriptObject parentObject;
		private List<FeScriptObject> childObjects = new List<FeScriptObject>();

		public FeScriptObject(FeScriptObjectManager manager, int objectID)
		{
			objectManager = manager;
			this.objectID = objectID;
		}

		public void SetObjectName(string name, int index)
		{
			objectName = name;
			objectDim = index;
			finalObjectName = string.Format("{0}[{1}]", name, index);
		}

		public virtual void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			// Columns pair with parameters by index, and extra entries on either side are ignored.
			// This base class handles only POSISION, BASE, DISP and PARENT. When the same column
			// repeats, the later one wins.
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				switch (head[i])
				{
					case InitializeHead.POSISION:
						Status.Position = param[i].paramVector2;
						break;
					case InitializeHead.BASE:
						Status.Anchor = param[i].paramVector2;
						break;
					case InitializeHead.DISP:
						Status.IsDisplay = param[i].paramBool;
						break;
					case InitializeHead.PARENT:
						SetParentObject(param[i].paramObject);
						break;
				}
			}
		}

		public virtual void Initialize()
		{
			// Does nothing until a derived class has set csObject.
			ApplyStatus();
		}

		/// <summary>
		/// 親子の結び付きを外す. 表示物は派生クラスが消す.
		/// </summary>
		public virtual void Dispose()
		{
			SetParentObject(null);
			// ToArray copies the list, because each child's SetParentObject(null) removes that
			// child from childObjects.
			foreach (var child in childObjects.ToArray())
			{
				child.SetParentObject(null);
			}
			// Only the reference is dropped. Derived classes dispose their own display object
			// before calling this.
			csObject = null;
		}

		/// <summary>
		/// 毎フレーム. 派生クラスが使う.
		/// </summary>
		public virtual void Update(float deltaTime)
		{
		}

		public void SetParentObject(FeScriptObject parent)
		{
			if (parentObject != null)
			{
				// Removing from the old parent first keeps both sides consistent. Setting the same
				// parent again moves this object to the end of the child list.
				parentObject.childObjects.Remove(this);
			}
			parentObject = parent;
			if (parent != null)
			{
				parent.childObjects.Add(this);
			}
		}

		public FeScriptObject GetChildObject(int index)
		{
			// An index past the end gives null.
			return index < childObjects.Count ? childObjects[index] : null;
		}

		/// <summary>
		/// 言語の切り替え. 画像のオブジェクトが読み直す.
		/// </summary>
		public virtual void ChangeLangPrefixUI()
		{
		}

		//	状態を表示物に渡す
		public virtual void ApplyStatus()
		{
			if (csObject == null)
			{
				return;
			}
			csObject.Status.Copy(Status);
			csObject.UpdateStatus();
		}

		//	モーションで動いた状態を受け取り表示する. 動いたら true
		protected virtual bool ApplyMotionStatus()
		{
			if (csObject == null)
			{
				return false;
			}
			var now = csObject.Status;
			// The comparison happens before the copy, so it reports whether the motion moved
			// anything this frame.
			bool changed = now.Position != Status.Position || now.Anchor != Status.Anchor || now.Scale != Status.Scale
				|| now.Rotate != Status.Rotate || now.Shift != Status.Shift || !now.Color.Equals(Status.Color)
				|| now.IsDisplay != Status.IsDisplay;
			Status.Copy(now);
			csObject.UpdateStatus();
			return changed;
		}

		/// <summary>
		/// モーションの行を表示物に渡す. "disp 0/1" は表示をすぐ切り替える.
		/// </summary>
		public virtual void SetMotionParam(string param)
		{
			var words = param.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && words[0] == "disp")
			{
				// "disp" alone means show, and "disp N" shows when N evaluates to non-zero. Any
				// other line goes to csObject's motion.
				Status.IsDisplay = words.Length < 2 || VariableData.Instance.GetParamInt(1, words[1]) != 0;
				ApplyStatus();
				return;
			}
			if (csObject != null)
			{
				csObject.SetMotion(param);
			}
		}

		public virtual void ClearMotion()
		{
			if (csObject != null)
			{
				csObject.ClearMotion();
			}
			// The start delay is reset along with the motion.
			motDelay = 0;
		}

		/// <summary>
		/// モーションを一フレーム進める (レイヤーの木にある表示物はレイヤーセットが進める). 動いている間 true.
		/// </summary>
		public virtual bool ExecMotion(float deltaTime)
		{
			if (csObject == null)
			{
				return false;
			}
			// A detached object advances its motion here, while an object in the layer tree is
			// advanced by its layer set and only checked here.
			bool exec = csObject.ParentLayer == null ? csObject.UpdateMotion(deltaTime) : !csObject.IsTerminateMotion;
			ApplyMotionStatus();
			//	終わったモーションは外す (止める印も戻る)
			if (!exec && csObject.MotionPlayer.MotionCount > 0)
			{
				csObject.ClearMotion();
			}
			return exec;
		}

		public virtual bool IsExecMotion()
		{
			//	ループのモーションは待たない
			return csObject != null && !csObject.MotionPlayer.IsTerminateOneshot;
		}

		public virtual void TerminateMotion()
		{
			if (csObject != null)
			{
				csObject.TerminateMotion();
			}
		}

		/// <summary>
		/// 優先度 (0～65000、大きいほど手前) を Z (-650～0) にする.
		/// </summary>
		public float PlanePriorityToZ(float priority)
		{
			// For example, priority 65000 gives 0, 30000 gives -350 and 0 gives -650.
			return -((65000 - priority) / 100);
		}
	}
}
