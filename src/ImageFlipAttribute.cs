namespace DalraDor
{
	/// <summary>
	/// How a picture is drawn, from script flags: "\h" flips it left to right, "\v" top to
	/// bottom, "\mr", "\mg", "\mb" and "\ma" use that channel as a mask. Flags may follow each
	/// other ("\h\v").
	/// </summary>
	public class ImageFlipAttribute
	{
		public enum MaskChannel
		{
			None,
			Red,
			Green,
			Blue,
			Alpha,
		}

		public bool FlipHorizontal;
		public bool FlipVertical;
		public MaskChannel Mask;

		/// <summary>
		/// Adds the flags of text; false, and nothing changed, when one cannot be read.
		/// </summary>
		public bool Set(string text)
		{
			if (string.IsNullOrEmpty(text) || text[0] != '\\')
			{
				return false;
			}
			bool flipHorizontal = FlipHorizontal, flipVertical = FlipVertical;
			var mask = Mask;
			foreach (var flag in text.Substring(1).Split('\\'))
			{
				switch (flag)
				{
				case "h": flipHorizontal = true; break;
				case "v": flipVertical = true; break;
				case "mr": mask = MaskChannel.Red; break;
				case "mg": mask = MaskChannel.Green; break;
				case "mb": mask = MaskChannel.Blue; break;
				case "ma": mask = MaskChannel.Alpha; break;
				default: return false;
				}
			}
			FlipHorizontal = flipHorizontal;
			FlipVertical = flipVertical;
			Mask = mask;
			return true;
		}
	}
}
