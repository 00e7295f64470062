/*
 * Hooks that let a module store and restore data in a StreamFolder.
 */
namespace DalraDor.Module
{
	/// <summary>
	/// セーブスロットにデータを持つモジュール.
	/// </summary>
	public interface IModuleSave
	{
		void OnModuleSave( StreamFolder save );
		void OnModuleLoad( StreamFolder load );
	}
}
