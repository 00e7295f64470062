namespace DalraDor
{
	//	int の拡張
	public static class IntExtension
	{
		//	min 以上 max 未満か
		public static bool InRange( this int value, int min, int max )
		{
			return min <= value && value < max;
		}
	}
}
