namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// WIPE オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectWipe : FeScriptObject
	{
		public FeScriptObjectWipe(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.WIPE;
		}
	}
}
