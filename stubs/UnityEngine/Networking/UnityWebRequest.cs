// Stand-in for the Unity engine: a web request. A file:// url is read at once, so the request is done
// when SendWebRequest returns; a missing file, or any other url (there is no network), ends as a
// network error.
using System;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		internal UnityWebRequest( string url, string method, DownloadHandler downloadHandler )
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }

		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public string error { get; private set; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var operation = new UnityWebRequestAsyncOperation();
			operation.webRequest = this;
			if( !isDone )
			{
				string path = FileUrl.ToPath( url );
				if( path != null && System.IO.File.Exists( path ) )
				{
					try
					{
						byte[] bytes = System.IO.File.ReadAllBytes( path );
						if( downloadHandler != null ) downloadHandler.Receive( bytes, url );
					}
					catch( Exception e )
					{
						isNetworkError = true;
						error = e.Message;
					}
				}
				else
				{
					isNetworkError = true;
					error = path != null ? "Cannot connect to destination host" : "Cannot resolve destination host";
				}
				isDone = true;
			}
			operation.isDone = true;
			return operation;
		}

		public void Dispose()
		{
			downloadHandler = null;
		}
	}
}
