namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// VIEWPORT オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectViewport : FeScriptObject
	{
		public FeScriptObjectViewport(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.VIEWPORT;
		}
	}
}
