/*
 * Writes a buffer into a binary container: a fixed 32-byte header, then the UTF-16 Description,
 * then a fresh 4096-byte random pad, then the payload XORed byte by byte with that pad. Status,
 * Description and EngineBaseCreationTime must be set before EncryptBuffer, which reads them into
 * the header.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Enterprise.Backup.Helpers;
using Enterprise.Common;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public class RenviliaDataEncrypter : IDataEncrypter
	{
		#region Member data

		public int Status { get; set; }

		public string Description { get; set; }

		public DateTime EngineBaseCreationTime { get; set; }

		#endregion

		private static byte[] CreateRandomHash()
		{
			var randomSequence = new byte[4096];
			using (var randomHashGenerator = RandomNumberGenerator.Create())
			{
				randomHashGenerator.GetBytes(randomSequence);
			}
			return randomSequence;
		}

		private static uint ConvertToUnixTimestamp(DateTime date)
		{
			TimeSpan diff = date - DateTime.UnixEpoch;
			// Fractions are dropped, so a time 90.7 seconds after the epoch becomes 90.
			return (uint)Math.Floor(diff.TotalSeconds);
		}

		#region Implement IDataEncrypter

		public byte[] EncryptBuffer(byte[] buffer)
		{
			// Encoding.GetBytes throws on a null string, so Description must be set first.
			var descriptionBytes = Encoding.Unicode.GetBytes(Description);
			var randomHashBytes = CreateRandomHash();

			using (var stream = new MemoryStream())
			{
				using (var binaryWriter = new BinaryWriter(stream))
				{
					// Create header information
					binaryWriter.Write(new[] { 'A', 'Q', 'L', 'K' });
					binaryWriter.Write(2);
					// The eight header fields add up to 32 bytes, so a two-character Description
					// gives 32 + 4096 + 4 = 4132.
					binaryWriter.Write(32 + randomHashBytes.Length + descriptionBytes.Length);
					binaryWriter.Write(buffer.Length);
					binaryWriter.Write(Status);
					binaryWriter.Write(ConvertToUnixTimestamp(EngineBaseCreationTime));
					binaryWriter.Write((UInt32)0);
					binaryWriter.Write((UInt32)descriptionBytes.Length);

					// Write additional information
					binaryWriter.Write(descriptionBytes);
					binaryWriter.Write(randomHashBytes);

					// Write encrypted raw data
					for (var i = 0; i < buffer.Length; ++i)
					{
						// The pad repeats every 4096 bytes, so payload byte 4100 is XORed with pad
						// byte 4.
						binaryWriter.Write((byte)(buffer[i] ^ randomHashBytes[i % randomHashBytes.Length]));
					}
					stream.Flush();
					return stream.ToArray();
				}
			}


		}

		#endregion
	}
}
