namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// DRAW オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectDraw : FeScriptObject
	{
		public FeScriptObjectDraw(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.DRAW;
		}
	}
}
