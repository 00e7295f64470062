namespace DalraDor.Status
{
	/// <summary>
	/// State of a playing sound.
	/// </summary>
	public class SoundStatus
	{
		/// <summary>
		/// 0 to 1.
		/// </summary>
		public float Volume = 1f;

		/// <summary>
		/// The sound is to be closed (set when it has faded out).
		/// </summary>
		public bool autoClose;

		public void Initialize()
		{
			Volume = 1f;
			autoClose = false;
		}

		public void Copy(SoundStatus src)
		{
			Volume = src.Volume;
			autoClose = src.autoClose;
		}
	}
}
