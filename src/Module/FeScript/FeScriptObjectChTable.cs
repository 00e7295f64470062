namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// CHTABLE オブジェクト (古い形式のキャラクタ表). 基本のオブジェクトの働きだけを持つ.
	/// </summary>
	internal class FeScriptObjectChTable : FeScriptObject
	{
		public FeScriptObjectChTable(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.CHTABLE;
		}
	}
}
