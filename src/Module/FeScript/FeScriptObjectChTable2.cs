namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// CHTABLE2 オブジェクト (古い形式のキャラクタ表). 基本のオブジェクトの働きだけを持つ.
	/// </summary>
	internal class FeScriptObjectChTable2 : FeScriptObject
	{
		public FeScriptObjectChTable2(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.CHTABLE2;
		}
	}
}
