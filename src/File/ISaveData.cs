using System.Collections.Generic;

namespace DalraDor.File
{
	/// <summary>
	/// An object that writes its state into a SaveBuffer and reads it back.
	/// </summary>
	public interface ISaveData
	{
		void OnSaveData(SaveBuffer saveBuffer);

		bool OnLoadData(SaveBuffer saveBuffer);

		/// <summary>
		/// Writes the saved values as readable lines.
		/// </summary>
		void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text);

		/// <summary>
		/// The keys OnSaveData writes, or null for any key.
		/// </summary>
		List<string> GetSavePackKeys();

		/// <summary>
		/// Called once every object has been loaded.
		/// </summary>
		bool OnAfterLoad();
	}
}
