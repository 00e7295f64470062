/*
 * Holds at most one of an int or a bool. Each getter returns whether that kind was set and outputs
 * 0 or false when it was not. ToString gives "" when neither is set.
 */
namespace DalraDor.Value
{
	/// <summary>
	/// 式の値: 整数か真偽値. どちらも無ければ値なし (失敗した式).
	/// </summary>
	public class ValueBase
	{
		private int? intValue;
		private bool? boolValue;

		public ValueBase()
		{
		}

		public ValueBase( int value )
		{
			intValue = value;
		}

		public ValueBase( bool value )
		{
			boolValue = value;
		}

		public bool GetInt( out int value )
		{
			value = intValue ?? 0;
			return intValue.HasValue;
		}

		public bool GetBool( out bool value )
		{
			value = boolValue ?? false;
			return boolValue.HasValue;
		}

		public override string ToString()
		{
			if( boolValue.HasValue )
			{
				return boolValue.Value ? "true" : "false";
			}
			return intValue?.ToString() ?? "";
		}
	}
}
