namespace DalraDor
{
	/// <summary>
	/// Kinds of sound slot the scene player opens: music, effects and voices (pcm).
	/// </summary>
	public enum SoundType
	{
		Bgm,
		Se,
		Pcm,
	}
}
