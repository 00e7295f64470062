/*
 * Adds to the scene wait status a list of objects whose motions are awaited. Clone makes a blank
 * instance and fills it through CopyMember, base fields first.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript の待ち. シーンの待ちに、モーションの終わりを待つオブジェクトの一覧を加えたもの.
	/// </summary>
	public class WaitStatus : DalraDor2.WaitStatus
	{
		/// <summary>
		/// モーションの終わりを待つオブジェクト. 無ければ null.
		/// </summary>
		public List<FeScriptObject> Objects { get; private set; }

		public WaitStatus()
		{
		}

		public WaitStatus(StatusType type, float time = 0.0f) : base(type, time)
		{
		}

		//	オブジェクトのモーションの終わりを待つ (Effect の待ち)
		public WaitStatus(List<FeScriptObject> objects) : base(StatusType.Effect)
		{
			Objects = objects;
		}

		public override DalraDor2.WaitStatus Clone()
		{
			var clone = new WaitStatus();
			clone.CopyMember(this);
			return clone;
		}

		protected override void CopyMember(DalraDor2.WaitStatus src)
		{
			base.CopyMember(src);
			// The list is shared by reference rather than copied, and a source of the base type
			// leaves Objects null.
			Objects = (src as WaitStatus)?.Objects;
		}
	}
}
