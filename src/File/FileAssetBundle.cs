/*
 * Exposes a TextAsset's bytes from an AssetBundle as an in-memory file; a missing asset gives null
 * bytes.
 */
using UnityEngine;

namespace DalraDor.File
{
	//	AssetBundle 内のファイル（中身はバイト列として取り出す）
	public class FileAssetBundle : FileMem
	{
		public FileAssetBundle( string name, AssetBundle bundle )
			: base( name, bundle.LoadAsset<TextAsset>( name )?.bytes )
		{
		}
	}
}
