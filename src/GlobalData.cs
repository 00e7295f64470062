using System.Collections.Generic;
using DalraDor.Value;

namespace DalraDor
{
	/// <summary>
	/// ゲーム全体の変数.
	/// </summary>
	public class GlobalData : SingletonClass<GlobalData>
	{
		/// <summary>
		/// 文字列変数 (StringVariable.Instance と同じもの).
		/// </summary>
		public StringVariable stringVariable => StringVariable.Instance;

		/// <summary>
		/// グローバル整数変数.
		/// </summary>
		public VariableSet globalVariableSet { get; } = new VariableSet();

		/// <summary>
		/// 既読: ブロック名と、そのブロックで読んだ一番先の行.
		/// </summary>
		public Dictionary<string, int> readInformation { get; } = new Dictionary<string, int>();

		/// <summary>
		/// 見た画像.
		/// </summary>
		public ViewedImageList alreadyViewedImageList { get; } = new ViewedImageList();

		/// <summary>
		/// ベース画像 (baseimg).
		/// </summary>
		public BaseImage baseImage { get; } = new BaseImage();

		/// <summary>
		/// 最後に名前で始めたシーン (FeScript の execkcs).
		/// </summary>
		public string sceneSelectFile;
	}
}
