/*
 * An EFKPLANE object keeps all of the plane's setup and drawing and changes only its type tag.
 */
namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// EFKPLANE: ふつうのプレーンとして描く.
	/// </summary>
	internal class FeScriptObjectEfkPlane : FeScriptObjectPlane
	{
		public FeScriptObjectEfkPlane(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.EFKPLANE;
		}
	}
}
