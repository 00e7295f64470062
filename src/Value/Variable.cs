/*
 * Stores values by number in a dictionary, where writing a number adds or replaces its value.
 */
using System.Collections.Generic;

namespace DalraDor.Value
{
	/// <summary>
	/// 番号で引く変数. 書いていない番号は既定値.
	/// </summary>
	public class Variable<T>
	{
		private Dictionary<int, T> values = new Dictionary<int, T>();

		/// <summary>
		/// 書いた番号と値.
		/// </summary>
		public IEnumerable<KeyValuePair<int, T>> Items => values;

		public T this[int no]
		{
			get
			{
				// For a number never written, value stays default(T), which is 0 for int, and the
				// number is not added to Items.
				values.TryGetValue( no, out T value );
				return value;
			}
			set
			{
				values[no] = value;
			}
		}
	}
}
