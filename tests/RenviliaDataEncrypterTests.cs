/*
 * Checks the byte layout EncryptBuffer produces by reading it back field by field. The layout is
 * the AQLK mark, a fixed 2, the header size, the data length, the status, the engine base time as
 * Unix seconds, a zero, the description and a key. The data follows, XORed with that key.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuarantineBackup.Adapters.AdaptersImplementation;
using Xunit;

namespace QuarantineBackup.Adapters.Tests
{
    public class RenviliaDataEncrypterTests
    {
        [Fact]
        public void EncryptBuffer_WritesAqlkHeaderDescriptionKeyAndXoredData()
        {
            var data = Encoding.UTF8.GetBytes("quarantined message body");
            var encrypter = new RenviliaDataEncrypter { Status = 3, Description = "Phishing", EngineBaseCreationTime = new DateTime(2026, 1, 2, 3, 4, 5) };

            var reader = new BinaryReader(new MemoryStream(encrypter.EncryptBuffer(data)));

            Assert.Equal("AQLK", Encoding.ASCII.GetString(reader.ReadBytes(4)));
            Assert.Equal(2, reader.ReadInt32());
            // The header size covers everything before the data: the eight 4-byte fields (32
            // bytes), the description and the key, which is how the key length is worked out
            // below.
            var headerSize = reader.ReadInt32();
            Assert.Equal(data.Length, reader.ReadInt32());
            Assert.Equal(3, reader.ReadInt32());
            // The DateTime has no kind set, and the expected seconds treat it as UTC.
            Assert.Equal((uint)new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero).ToUnixTimeSeconds(), reader.ReadUInt32());
            Assert.Equal(0u, reader.ReadUInt32());
            var descriptionLength = (int)reader.ReadUInt32();
            // The description is stored as UTF-16 and its length field counts bytes, so Phishing
            // takes 16.
            Assert.Equal("Phishing", Encoding.Unicode.GetString(reader.ReadBytes(descriptionLength)));
            var key = reader.ReadBytes(headerSize - 32 - descriptionLength);
            var encrypted = reader.ReadBytes(data.Length);

            // Reaching the end here means nothing follows the encrypted data.
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            // XORing each byte with the key, repeated from its start, restores the original data.
            Assert.Equal(data, encrypted.Select((value, i) => (byte)(value ^ key[i % key.Length])).ToArray());
            Assert.NotEqual(data, encrypted);
        }
    }
}
