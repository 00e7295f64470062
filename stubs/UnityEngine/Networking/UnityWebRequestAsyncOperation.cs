// Stand-in for the Unity engine: the running of a web request; here it has finished when it is handed out.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}
}
