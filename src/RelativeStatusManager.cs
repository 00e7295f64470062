namespace DalraDor
{
	/// <summary>
	/// The relative statuses by key ("cam 0", the graphic key of the camera slots).
	/// </summary>
	public class RelativeStatusManager : KeyManager<RelativeStatusManager, RelativeStatus>
	{
		/// <summary>
		/// A negative index gives "cam " with a trailing space, otherwise "cam 0".
		/// </summary>
		public string GetKeyString(int index)
		{
			if (index < 0)
			{
				return "cam ";
			}

			return string.Format("cam {0}", index);
		}
	}
}
