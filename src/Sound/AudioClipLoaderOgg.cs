using System;
using System.IO;
using NVorbis;
using UnityEngine;

namespace DalraDor.Sound
{
	/// <summary>
	/// Ogg Vorbis ローダ: decodes the whole stream (and closes it) into an AudioClip.
	/// </summary>
	public class AudioClipLoaderOgg : AudioClipLoader
	{
		private string name;
		private bool stream;
		// Decoded samples, channels interleaved; duplicates share them
		private float[] samples;
		private int channels;
		private int frequency;

		/// <param name="stream">Ogg data, owned by the loader from here.</param>
		/// <param name="name">Clip name.</param>
		/// <param name="streaming">Handed on to AudioClip.Create.</param>
		public AudioClipLoaderOgg( Stream stream, string name, bool streaming )
		{
			this.name = name;
			this.stream = streaming;
			try
			{
				using( var reader = new VorbisReader( stream, true ) )
				{
					channels = reader.Channels;
					frequency = reader.SampleRate;
					var buffer = new float[4096 * channels];
					var list = new System.Collections.Generic.List<float>();
					int read;
					while( ( read = reader.ReadSamples( buffer, 0, buffer.Length ) ) > 0 )
					{
						list.AddRange( new ArraySegment<float>( buffer, 0, read ) );
					}
					samples = list.ToArray();
				}
			}
			catch( Exception e )
			{
				stream.Dispose();
				Debug.LogError( "AudioClipLoaderOgg : " + name + " can not decode. " + e.Message );
				return;
			}
			audioClip = CreateClip();
		}

		private AudioClipLoaderOgg( AudioClipLoaderOgg src )
		{
			name = src.name;
			stream = src.stream;
			samples = src.samples;
			channels = src.channels;
			frequency = src.frequency;
			audioClip = CreateClip();
		}

		private AudioClip CreateClip()
		{
			if( samples == null || channels <= 0 || samples.Length < channels )
			{
				return null;
			}
			var clip = AudioClip.Create( name, samples.Length / channels, channels, frequency, stream );
			clip.SetData( samples, 0 );
			return clip;
		}

		public override AudioClipLoader Duplicate()
		{
			return new AudioClipLoaderOgg( this );
		}
	}
}
