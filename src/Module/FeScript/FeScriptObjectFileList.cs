namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FILELIST オブジェクト. 基本のオブジェクトの働き (状態、親子) だけを持つ.
	/// </summary>
	internal class FeScriptObjectFileList : FeScriptObject
	{
		public FeScriptObjectFileList(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.FILELIST;
		}
	}
}
