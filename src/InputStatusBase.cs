/*
 * Base type that records what kind of input a status object reports.
 */
using System;

namespace DalraDor
{
	public class InputStatusBase
	{
		public InputType Type { get; protected set; }
	}
}
