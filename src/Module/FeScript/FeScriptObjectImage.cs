namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 画像のオブジェクト (IMAGE). 差分画像と同じく FILE の画像の ID の絵を出し、ボタンの土台になる.
	/// </summary>
	internal class FeScriptObjectImage : FeScriptObjectDifImage
	{
		public FeScriptObjectImage(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.IMAGE;
		}

		/// <summary>
		/// 今の ID の絵を読み直す.
		/// </summary>
		public virtual bool ChangeID(bool force = false)
		{
			return base.ChangeID();
		}

		/// <summary>
		/// ボタンの状態が変わった. ただの画像は何もしない (ボタンがハンドラを呼ぶ).
		/// </summary>
		public virtual void ChangeButtonStatus(ButtonStatus status)
		{
		}

		public override void ChangeLangPrefixUI()
		{
			ChangeID(true);
		}
	}
}
