/*
 * Runs one VoiceCache through its life: open the database for a token and project, store audio
 * under a block and sub-block, check availability, read it back, delete it and dispose. The
 * project id gets a fresh Guid each run, so audio stored by an earlier run cannot show up. A last
 * check compares the KeyGenerator key with the hash's own bytes.
 */
using System;
using System.Text;
using Xunit;

namespace Soldevik.Tests
{
    public class VoiceCacheTests
    {
        [Fact]
        public void StoredAudioComesBackDecryptedUntilDeleted()
        {
            var cache = new VoiceCache();
            Assert.True(cache.InitializeDatabase("refresh-token", "PRJ" + Guid.NewGuid().ToString("N")));
            byte[] audio = { 82, 73, 70, 70, 1, 2, 3, 4, 5 };

            Assert.False(cache.IsVoiceDataAvailable("BLK1", "SBL1"));
            cache.Store("BLK1", "SBL1", ref audio);
            Assert.True(cache.IsVoiceDataAvailable("BLK1", "SBL1"));
            // Availability is keyed by both ids; the same block with another sub-block finds
            // nothing.
            Assert.False(cache.IsVoiceDataAvailable("BLK1", "SBL2"));

            byte[] read = null;
            cache.Retrieve("BLK1", "SBL1", ref read);
            Assert.Equal(audio, read);

            cache.Delete("BLK1", "SBL1");
            Assert.False(cache.IsVoiceDataAvailable("BLK1", "SBL1"));
            cache.Dispose();

            // The key is derived from the hashed token, not its bytes as they stand.
            var hash = KeyGenerator.GenerateKeyHash("refresh-token");
            Assert.NotEqual(Encoding.UTF8.GetBytes(hash), KeyGenerator.CreateKey(hash));
        }
    }
}
