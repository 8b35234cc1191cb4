/*
 * Computes an integer fingerprint of a byte range of a file. It reads the range in chunks of at
 * most ClusterSize bytes and folds each chunk into a running hash, with each chunk's result
 * seeding the next, so the value depends on the bytes, their order, start and size.
 */
using DryIocAttributes;
using System;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
	[ ExportEx( typeof( IDuplicateFileHash ) ) ]
	public class DuplicateFileHash : IDuplicateFileHash
	{
		public int ClusterSize => 4096;

		public int GetFileHash( string fileName, long start, long size )
		{
			var buf = new byte[Math.Min(ClusterSize, size)];
			var hash = 0;
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				stream.Seek(start, SeekOrigin.Begin);
				long read = 0;
				while (read < size)
				{
					int now = stream.Read(buf, 0, (int)Math.Min(buf.Length, size - read));
					// A read of 0 means end of file, so a range running past the end stops early
					// instead of looping.
					if (now == 0)
					{
						break;
					}

					read += now;
					hash = GetHashCode(buf, hash);
				}
			}

			return hash;
		}

		private unsafe int GetHashCode(byte[] toHash, int prevHash)
		{
			fixed (byte* pb = toHash)
			{
				var p = (int*) pb;
				for (int n = toHash.Length / 4, i = 0; i < n; i++)
				{
					// Each step multiplies the hash by 33 (shift by 5 plus itself) and XORs in
					// four bytes read as one int. For example, prev 1 and word 2 give 33 XOR 2 =
					// 35.
					prevHash = ((prevHash << 5) + prevHash) ^ *p++;
				}

				// The 1 to 3 leftover bytes, with the earlier byte in the higher position, are
				// folded in as one value. This runs only when the buffer length is not a multiple
				// of 4, which needs size below 4096.
				switch (toHash.Length % 4)
				{
					case 1:
						prevHash = ((prevHash << 5) + prevHash) ^ toHash[toHash.Length - 1];
						break;
					case 2:
						prevHash = ((prevHash << 5) + prevHash) ^ ((toHash[toHash.Length - 2] << 8) | toHash[toHash.Length - 1]);
						break;
					case 3:
						prevHash = ((prevHash << 5) + prevHash) ^ ((toHash[toHash.Length - 3] << 16) | (toHash[toHash.Length - 2] << 8) | toHash[toHash.Length - 1]);
						break;
				}

				return prevHash;
			}
		}
	}
}
