namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// STRTABLE オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectStrTable : FeScriptObject
	{
		public FeScriptObjectStrTable(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.STRTABLE;
		}
	}
}
