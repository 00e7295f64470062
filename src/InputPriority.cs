namespace DalraDor
{
	/// <summary>
	/// 入力優先度マスタ
	/// 大きい方が優先度が高く、VisualStatus が他の Input よりも高い優先度になるように使う
	/// </summary>
	class InputPriority
	{
		/// <summary>
		/// VisualStatus。
		/// </summary>
		public const int VisualStatus = 10;

		/// <summary>
		/// VisualStatusドラッグ。
		/// </summary>
		public const int VisualStatusDrag = 11;

		/// <summary>
		/// SceneSelect。
		/// </summary>
		public const int SceneSelect = 20;

		/// <summary>
		/// メインの入力レイヤー.
		/// </summary>
		public const int Cs2InputMain = 5;
	}
}
