namespace DalraDor.Sound
{
	/// <summary>
	/// オーディオローダ: turns a sound file into the AudioClip that is played.
	/// </summary>
	public abstract class AudioClipLoader
	{
		/// <summary>
		/// The loaded clip; null once disposed or when the file could not be decoded.
		/// </summary>
		public UnityEngine.AudioClip audioClip { get; protected set; }

		/// <summary>
		/// 複製をする: a loader with its own clip of the same sound (an intro-and-loop piece
		/// plays one sound through two clips).
		/// </summary>
		public abstract AudioClipLoader Duplicate();

		/// <summary>
		/// 解放: destroys the clip.
		/// </summary>
		public virtual void Dispose()
		{
			if( audioClip != null )
			{
				UnityEngine.Object.Destroy( audioClip );
				audioClip = null;
			}
		}
	}
}
