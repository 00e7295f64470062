using System;
using System.Collections.Concurrent;

namespace DalraDor
{
	/// <summary>
	/// What the garbage collector finalized without a Dispose. The engine's objects may only be
	/// destroyed on the main thread, so a finalizer only adds its release here, and the main loop
	/// runs it at the start of the next frame.
	/// </summary>
	public static class FinalizeQueue
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

		/// <summary>
		/// Called from a finalizer.
		/// </summary>
		public static void Add( Action release )
		{
			queue.Enqueue( release );
		}

		/// <summary>
		/// Called on the main thread once a frame.
		/// </summary>
		public static void Run()
		{
			while( queue.TryDequeue( out var release ) )
			{
				release();
			}
		}
	}
} // end of namespace DalraDor
