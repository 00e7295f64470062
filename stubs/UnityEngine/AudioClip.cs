// Stand-in for the Unity engine: an audio clip holds its samples as floats, channels interleaved;
// Ogg Vorbis data is decoded with NVorbis.
using System;
using System.IO;
using NVorbis;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float[] data = new float[0];

		AudioClip()
		{
		}

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// Seconds
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
		{
			if( lengthSamples <= 0 ) throw new ArgumentException( "Length of created clip must be larger than 0" );
			if( channels <= 0 ) throw new ArgumentException( "Number of channels in created clip must be greater than 0" );
			if( frequency <= 0 ) throw new ArgumentException( "Frequency in created clip must be greater than 0" );
			var clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.data = new float[(long)lengthSamples * channels];
			return clip;
		}

		// Writes data from sample frame offsetSamples on; what passes the end wraps to the start
		public bool SetData( float[] data, int offsetSamples )
		{
			if( data == null || offsetSamples < 0 || offsetSamples >= samples ) return false;
			int start = offsetSamples * channels;
			for( int i = 0; i < data.Length; i++ )
			{
				this.data[( start + i ) % this.data.Length] = data[i];
			}
			return true;
		}

		// The whole Ogg Vorbis stream decoded into a clip, or null when it is not one
		internal static AudioClip FromOgg( byte[] bytes, string name )
		{
			try
			{
				using( var reader = new VorbisReader( new MemoryStream( bytes ), true ) )
				{
					int channelCount = reader.Channels;
					var buffer = new float[4096 * channelCount];
					var samplesRead = new float[Math.Max( 0L, reader.TotalSamples ) * channelCount];
					int count = 0;
					int read;
					while( ( read = reader.ReadSamples( buffer, 0, buffer.Length ) ) > 0 )
					{
						if( count + read > samplesRead.Length ) Array.Resize( ref samplesRead, Math.Max( samplesRead.Length * 2, count + read ) );
						Array.Copy( buffer, 0, samplesRead, count, read );
						count += read;
					}
					if( count < channelCount ) return null;
					int frames = count / channelCount;
					Array.Resize( ref samplesRead, frames * channelCount );
					var clip = Create( name, frames, channelCount, reader.SampleRate, false );
					clip.data = samplesRead;
					return clip;
				}
			}
			catch( Exception )
			{
				return null;
			}
		}
	}
}
