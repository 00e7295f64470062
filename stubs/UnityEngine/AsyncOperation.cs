// Stand-in for the Unity engine: an operation that may finish later; here they all finish at once.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
