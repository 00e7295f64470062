/*
 * An M2PLANE object reuses the plane constructor and drawing unchanged and only replaces the
 * object type tag.
 */
namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// M2PLANE: ふつうのプレーンとして描く.
	/// </summary>
	internal class FeScriptObjectM2Plane : FeScriptObjectPlane
	{
		public FeScriptObjectM2Plane(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.M2PLANE;
		}
	}
}
