// Replacement for the LZMA SDK's encoder: the members FileIOManager.LZMAEncode calls, handing the compression to
// SharpCompress's LzmaStream (which fixes pb/lc/lp at 2/3/0, the values LZMAEncode passes).
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder : ISetCoderProperties, IWriteCoderProperties
	{
		int m_DictionarySize = 1 << 22;

		int m_NumFastBytes = 32;

		bool m_EndMarker;

		public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
		{
			for (int i = 0; i < propIDs.Length; i++)
			{
				switch (propIDs[i])
				{
				case CoderPropID.DictionarySize:
					m_DictionarySize = (int)properties[i];
					break;
				case CoderPropID.NumFastBytes:
					m_NumFastBytes = (int)properties[i];
					break;
				case CoderPropID.EndMarker:
					m_EndMarker = (bool)properties[i];
					break;
				// Other pb, lc or lp values throw here, where the LZMA SDK encoder accepts ranges
				// of them; MatchFinder is ignored.
				case CoderPropID.PosStateBits:
					Expect(propIDs[i], properties[i], 2);
					break;
				case CoderPropID.LitContextBits:
					Expect(propIDs[i], properties[i], 3);
					break;
				case CoderPropID.LitPosBits:
					Expect(propIDs[i], properties[i], 0);
					break;
				}
			}
		}

		static void Expect(CoderPropID id, object value, int supported)
		{
			if ((int)value != supported)
			{
				throw new ArgumentException(id + " " + value + " is not supported; only " + supported);
			}
		}

		LzmaEncoderProperties Properties()
		{
			return new LzmaEncoderProperties(m_EndMarker, m_DictionarySize, m_NumFastBytes);
		}

		public void WriteCoderProperties(Stream outStream)
		{
			using (LzmaStream probe = LzmaStream.Create(Properties(), false, new MemoryStream()))
			{
				outStream.Write(probe.Properties, 0, probe.Properties.Length);
			}
		}

		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			LzmaStream encoder = LzmaStream.Create(Properties(), false, outStream);
			byte[] buffer = new byte[1 << 16];
			long done = 0;
			int read;
			while ((inSize < 0 || done < inSize) && (read = inStream.Read(buffer, 0, inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - done))) > 0)
			{
				encoder.Write(buffer, 0, read);
				done += read;
				if (progress != null)
				{
					// The SDK encoder passes the compressed size here, not -1.
					progress.SetProgress(done, -1);
				}
			}
			encoder.Dispose();
		}
	}
}
