// Stand-in for UnityEngine.AudioClip (Unity audio): a sound asset read from a WAV file. Nothing is
// heard, so only its length (from the WAV header) matters; UnloadAudioData drops the sample data,
// which is loaded again when the clip is played.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        // Seconds of sound.
        public float length { get; private set; }

        internal bool dataLoaded { get; set; }

        public bool UnloadAudioData()
        {
            dataLoaded = false;
            return true;
        }

        // Resources' loader for `.wav` files: reads the RIFF chunks for the byte rate and the data
        // size. A file that is not a PCM WAV logs an error and gives null, as a failed import would.
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            if (wav == null || wav.Length < 12 || Tag(wav, 0) != "RIFF" || Tag(wav, 8) != "WAVE")
            {
                Debug.LogError("AudioClip " + name + ": not a RIFF/WAVE file");
                return null;
            }
            long byteRate = 0;
            long dataSize = -1;
            int pos = 12;
            while (pos + 8 <= wav.Length)
            {
                string id = Tag(wav, pos);
                long size = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan(pos + 4, 4));
                int body = pos + 8;
                if (id == "fmt " && size >= 16 && body + 16 <= wav.Length)
                {
                    byteRate = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan(body + 8, 4));
                }
                else if (id == "data")
                {
                    // A truncated file holds only the bytes that are there.
                    dataSize = Math.Min(size, wav.Length - body);
                }
                long next = body + size + (size & 1);
                if (next > wav.Length)
                {
                    break;
                }
                pos = (int)next;
            }
            if (byteRate <= 0 || dataSize < 0)
            {
                Debug.LogError("AudioClip " + name + ": the WAV file has no format or no data chunk");
                return null;
            }
            var clip = new AudioClip();
            clip.name = name;
            clip.length = (float)((double)dataSize / byteRate);
            clip.dataLoaded = true;
            return clip;
        }

        private static string Tag(byte[] bytes, int offset)
        {
            return Encoding.ASCII.GetString(bytes, offset, 4);
        }
    }
}
