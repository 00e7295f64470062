namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// IMGWND オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectImgWnd : FeScriptObject
	{
		public FeScriptObjectImgWnd(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.IMGWND;
		}
	}
}
