using System.Collections.Generic;

namespace DalraDor.File
{
	/// <summary>
	/// Readable dump of save data, one line per Add.
	/// </summary>
	public class SaveDebugText
	{
		private readonly List<string> lines = new List<string>();

		public void Add(string line)
		{
			lines.Add(line);
		}

		public override string ToString()
		{
			return string.Join("\n", lines);
		}
	}
}
