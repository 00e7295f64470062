namespace DalraDor
{
	/// <summary>
	/// The VRAM areas by name ("game", "system" and those of vram.xml).
	/// </summary>
	public class VramManager : KeyManager<VramManager, CsVram>
	{
		/// <summary>
		/// The VRAM a plane without one of its own uses: the current game VRAM.
		/// </summary>
		public CsVram GetDefault(CsPlane plane)
		{
			return plane?.linkVram ?? SystemData.Instance.CurrentVram ?? this["game"];
		}

		/// <summary>
		/// Lets each VRAM draw what changed this frame.
		/// </summary>
		public void Update()
		{
			foreach (var vram in Values)
			{
				vram.Update();
			}
		}
	}
}
