namespace DalraDor
{
	/// <summary>
	/// How a picture is drawn, from the backslash flags of a load line: "\fh" and "\fv" mirror it
	/// across and up and down, "\mr" "\mg" "\mb" "\ma" make it a mask read from that channel.
	/// Several flags may stand in one word ("\fh\mr").
	/// </summary>
	public class ImageFlipAttribute
	{
		// Flip bits; a part's own flip uses the same bits
		public const int FlipHorizontal = 1;
		public const int FlipVertical = 2;

		public int Flip { get; private set; }

		/// <summary>
		/// The channel a mask reads: -1 none, 0 red, 1 green, 2 blue, 3 alpha.
		/// </summary>
		public int MaskChannel { get; private set; } = -1;

		/// <summary>
		/// False, with nothing changed, when a flag is not one of the above.
		/// </summary>
		public bool Set(string flag)
		{
			if (string.IsNullOrEmpty(flag) || flag[0] != '\\')
			{
				return false;
			}
			int flip = Flip;
			int mask = MaskChannel;
			foreach (var word in flag.Substring(1).Split('\\'))
			{
				switch (word)
				{
				case "fh": flip |= FlipHorizontal; break;
				case "fv": flip |= FlipVertical; break;
				case "mr": mask = 0; break;
				case "mg": mask = 1; break;
				case "mb": mask = 2; break;
				case "ma": mask = 3; break;
				default: return false;
				}
			}
			Flip = flip;
			MaskChannel = mask;
			return true;
		}
	}
}
