// Stand-in for the Unity engine: receives the bytes of a web request.
namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; private set; }

		// Called by the request when its bytes have arrived
		internal virtual void Receive( byte[] bytes, string url )
		{
			data = bytes;
		}
	}
}
