// Stand-in for UnityEngine's AudioClip, AudioSource and AudioListener (no sound device here): a clip keeps its
// name and length (read from WAV or MP3 data); a source keeps clip, volume, pitch, loop and play state, and its
// play position advances with the frame clock (EngineHost.FrameTick); nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		AudioClip() { }

		/// <summary>Length in seconds.</summary>
		public float length { get { return m_Length; } }

		/// <summary>A blank clip of the given length.</summary>
		internal static AudioClip Create(string name, float lengthSeconds)
		{
			AudioClip c = new AudioClip();
			c.name = name ?? string.Empty;
			if (lengthSeconds < 0f) lengthSeconds = 0f;
			c.m_Length = lengthSeconds;
			return c;
		}

		/// <summary>
		/// A clip from sound file data: WAV (length from the header) or MP3 (length estimated from the
		/// first frame's bit rate). Other or empty data gives a clip of length 0.
		/// </summary>
		internal static AudioClip FromBytes(byte[] data, string name)
		{
			AudioClip c = Create(name, 0f);
			if (!c.ReadWav(data)) c.ReadMp3(data);
			return c;
		}

		internal static bool IsWav(byte[] d)
		{
			return d != null && d.Length >= 12 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F'
				&& d[8] == 'W' && d[9] == 'A' && d[10] == 'V' && d[11] == 'E';
		}

		bool ReadWav(byte[] d)
		{
			if (!IsWav(d)) return false;
			int channels = 0, rate = 0, blockAlign = 0;
			long dataSize = -1;
			int i = 12;
			while (i + 8 <= d.Length)
			{
				uint size = (uint)LE32(d, i + 4);
				if (d[i] == 'f' && d[i + 1] == 'm' && d[i + 2] == 't' && d[i + 3] == ' ' && i + 24 <= d.Length)
				{
					channels = d[i + 10] | (d[i + 11] << 8);
					rate = LE32(d, i + 12);
					blockAlign = d[i + 20] | (d[i + 21] << 8);
				}
				else if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
				{
					dataSize = size;
					break;
				}
				i += 8 + (int)Math.Min(size + (size & 1), (uint)(d.Length));
			}
			if (channels <= 0 || rate <= 0 || blockAlign <= 0 || dataSize < 0) return false;
			m_Length = (float)((double)(int)(dataSize / blockAlign) / rate);
			return true;
		}

		static readonly int[] s_Mp3Bitrates1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
		static readonly int[] s_Mp3Bitrates2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
		static readonly int[] s_Mp3Rates = { 44100, 48000, 32000, 0 };

		bool ReadMp3(byte[] d)
		{
			if (d == null || d.Length < 4) return false;
			int start = 0;
			// An ID3v2 tag: "ID3", version(2), flags(1), size(4, 7 bits each).
			if (d.Length >= 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
			{
				start = 10 + ((d[6] & 0x7F) << 21 | (d[7] & 0x7F) << 14 | (d[8] & 0x7F) << 7 | (d[9] & 0x7F));
			}
			for (int i = start; i + 4 <= d.Length && i < start + 4096; i++)
			{
				if (d[i] != 0xFF || (d[i + 1] & 0xE0) != 0xE0) continue;
				int version = (d[i + 1] >> 3) & 3;	// 3: MPEG1, 2: MPEG2, 0: MPEG2.5
				int layer = (d[i + 1] >> 1) & 3;	// 1: layer III
				int brIndex = (d[i + 2] >> 4) & 15;
				int srIndex = (d[i + 2] >> 2) & 3;
				if (version == 1 || layer != 1 || s_Mp3Rates[srIndex] == 0) continue;
				int kbps = version == 3 ? s_Mp3Bitrates1[brIndex] : s_Mp3Bitrates2[brIndex];
				if (kbps == 0) continue;
				double seconds = (d.Length - i) * 8.0 / (kbps * 1000.0);
				m_Length = (float)seconds;
				return true;
			}
			return false;
		}

		static int LE32(byte[] d, int o)
		{
			return d[o] | (d[o + 1] << 8) | (d[o + 2] << 16) | (d[o + 3] << 24);
		}
	}

	public class AudioSource : Behaviour
	{
		/// <summary>timeSamples counts this many per second of play, whatever the clip's own rate.</summary>
		internal const int SamplesPerSecond = 22050;

		static readonly List<AudioSource> s_Playing = new List<AudioSource>();
		static readonly Action s_Tick = TickAll;

		AudioClip m_Clip;
		double m_Time;
		bool m_Playing;
		bool m_Paused;

		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;

		/// <summary>Test hook (not part of Unity's API): every clip given to PlayOneShot, oldest first.</summary>
		public readonly List<AudioClip> oneShotLog = new List<AudioClip>();

		/// <summary>Test hook (not part of Unity's API): the clip of the last PlayOneShot, or null.</summary>
		public AudioClip lastOneShot { get { return oneShotLog.Count > 0 ? oneShotLog[oneShotLog.Count - 1] : null; } }

		/// <summary>Assigning another clip stops the source and rewinds it.</summary>
		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (ReferenceEquals(m_Clip, value)) return;
				Stop();
				m_Clip = value;
			}
		}

		/// <summary>True while playing; false when stopped, paused or at the end of a non-looping clip.</summary>
		public bool isPlaying { get { return m_Playing && !m_Paused; } }

		/// <summary>Play position in seconds.</summary>
		public float time
		{
			get { return (float)m_Time; }
			set
			{
				double t = value < 0f ? 0.0 : value;
				if (m_Clip != null && t > m_Clip.length) t = m_Clip.length;
				m_Time = t;
			}
		}

		/// <summary>Play position in samples: 22050 per second.</summary>
		public int timeSamples
		{
			get { return (int)Math.Floor(m_Time * SamplesPerSecond + 1e-6); }
			set { time = (float)((double)value / SamplesPerSecond); }
		}

		/// <summary>Starts the clip. After Pause it resumes; while playing it restarts from the beginning.</summary>
		public void Play()
		{
			if (m_Clip == null) return;
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
			}
			else
			{
				if (m_Playing) m_Time = 0.0;
				m_Playing = true;
				m_Paused = false;
			}
			Register();
		}

		public void Pause()
		{
			if (m_Playing) m_Paused = true;
		}

		/// <summary>Stops and rewinds to 0.</summary>
		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0.0;
			s_Playing.Remove(this);
		}

		/// <summary>Plays a clip over the source's own clip; it does not change clip, time or isPlaying (recorded in oneShotLog).</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null) return;
			oneShotLog.Add(clip);
		}

		internal override void OnDestroyInternal()
		{
			base.OnDestroyInternal();
			Stop();
		}

		void Register()
		{
			if (!s_Playing.Contains(this)) s_Playing.Add(this);
			// Subscribed while anything plays; removing first keeps a single subscription.
			EngineHost.FrameTick -= s_Tick;
			EngineHost.FrameTick += s_Tick;
		}

		static void TickAll()
		{
			float dt = Time.deltaTime;
			AudioSource[] list = s_Playing.ToArray();
			foreach (AudioSource s in list)
			{
				s.Advance(dt);
			}
			if (s_Playing.Count == 0) EngineHost.FrameTick -= s_Tick;
		}

		void Advance(float dt)
		{
			if (this == null || m_Clip == null)
			{
				// Destroyed source, or its clip was destroyed (bundle unloaded).
				Stop();
				return;
			}
			if (!m_Playing) { s_Playing.Remove(this); return; }
			if (m_Paused) return;
			m_Time += dt * Math.Abs((double)pitch);
			double len = m_Clip.length;
			if (m_Time >= len)
			{
				if (loop && len > 0.0)
				{
					m_Time %= len;
				}
				else
				{
					Stop();
				}
			}
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
