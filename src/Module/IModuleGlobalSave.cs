/*
 * Hooks that let a module store and restore data in a StreamFolder.
 */
namespace DalraDor.Module
{
	/// <summary>
	/// 全体のセーブデータにデータを持つモジュール.
	/// </summary>
	public interface IModuleGlobalSave
	{
		void OnModuleGlobalSave( StreamFolder save );
		void OnModuleGlobalLoad( StreamFolder load );
	}
}
