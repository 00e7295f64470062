using System;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 空白で区切った語を先頭から順に取り出す. Remain は残りの語.
	/// </summary>
	public class StringEnumerator
	{
		private string[] words;
		private int index;

		public StringEnumerator(string text)
		{
			words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// 次の語. 取り出さない. 無ければ null.
		/// </summary>
		public string Peek()
		{
			return index < words.Length ? words[index] : null;
		}

		/// <summary>
		/// 次の語を取り出す. 無ければ null.
		/// </summary>
		public string Next()
		{
			string word = Peek();
			if (word != null)
			{
				index++;
			}
			return word;
		}

		/// <summary>
		/// まだ取り出していない語を空白一つで繋いだもの.
		/// </summary>
		public string Remain
		{
			get { return string.Join(" ", words, index, words.Length - index); }
		}
	}
}
