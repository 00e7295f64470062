namespace DalraDor.Status
{
	/// <summary>
	/// The sound's latest status (which commands and motions change) and the one last applied.
	/// </summary>
	public class SoundStatusSet
	{
		public CsObject OwnerObject { get; set; }

		public SoundStatus newSoundStatus { get; } = new SoundStatus();
		public SoundStatus oldSoundStatus { get; } = new SoundStatus();
	}
}
