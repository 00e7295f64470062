namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// WBREAK オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectWBreak : FeScriptObject
	{
		public FeScriptObjectWBreak(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.WBREAK;
		}
	}
}
