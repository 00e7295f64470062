namespace DalraDor
{
	public static class SoundTypeExtend
	{
		/// <summary>
		/// The word the sound keys start with ("bgm 0", "se 3", "pcm 9"), as the scripts write it.
		/// </summary>
		public static string NameString(this SoundType soundType)
		{
			switch (soundType)
			{
			case SoundType.Bgm:
				return "bgm";
			case SoundType.Se:
				return "se";
			case SoundType.Pcm:
				return "pcm";
			default:
				return soundType.ToString().ToLower();
			}
		}

		/// <summary>
		/// Slots of each kind. Voices cycle through ten slots (Cs2Data.nextPcmIndex), and the
		/// FeScript sounds use "se 9" and "pcm 9".
		/// </summary>
		public static int MaxCount(this SoundType soundType)
		{
			switch (soundType)
			{
			case SoundType.Bgm:
				return 4;
			case SoundType.Se:
			case SoundType.Pcm:
				return 10;
			default:
				return 0;
			}
		}
	}
}
