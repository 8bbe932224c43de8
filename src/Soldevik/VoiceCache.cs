/*
 * Stores generated audio for each block and sub-block as encrypted files in a per-project Temp
 * folder, tracked by entries in a per-project MetaData.db. Each file name is a hash of the block
 * and sub-block ids, so the same pair always maps to the same file. The encryption Key and IV are
 * derived from the token given to InitializeDatabase. InitializeDatabase must run before Store,
 * Retrieve, IsVoiceDataAvailable or Delete, and each call empties both the database and the
 * folder.
 */
using LiteDB;
using System;
using System.IO;
using System.Security.Cryptography;
using Serilog;

namespace Soldevik
{
    public class VoiceCache
    {
        private byte[] Key { get; set; }
        private byte[] IV { get; set; }
        private Crypto Crypt { get; set; }

        private String VoiceCacheDataPath { get; set; }
        private Database DB { get; set; }
        public VoiceCache()
        {
        }

        public void Dispose()
        {
            if(DB != null)
            {
                DB.DeleteAll();
                Directory.Delete(VoiceCacheDataPath, true);
                Directory.CreateDirectory(VoiceCacheDataPath);
                DB?.Dispose();
                DB = null;
            }
        }

        /// <summary>
        /// Returns false only if opening the database throws; the folder and the crypto are set up
        /// before that point. On success, files left in the project's Temp folder from earlier runs
        /// are removed.
        /// </summary>
        public bool InitializeDatabase(string token, string projectId)
        {
            var path = WindowsUtility.GetLocalAppDataPath();
            VoiceCacheDataPath = path + @"ProjectData\"+projectId+"\\Temp\\";
            WindowsUtility.CreateDirectory(VoiceCacheDataPath);
            var MetaDataPath = path + @"ProjectData\" + projectId + "\\MetaData.db";
            InitializeCrypto(token);

            try
            {
                DB = new Database(MetaDataPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to initialize database.");
                return false;
            }

            DB.DeleteAll();
            Directory.Delete(VoiceCacheDataPath, true);
            Directory.CreateDirectory(VoiceCacheDataPath);

            return true;
        }

        /// <summary>
        /// Deletes the whole project folder, MetaData.db included; Directory.Delete throws if that
        /// folder does not exist.
        /// </summary>
        public void ClearCache(string projectId)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                return;
            }
            var path = WindowsUtility.GetLocalAppDataPath();
            Directory.Delete(path + @"ProjectData\" + projectId + "\\", true);
        }

        /// <summary>
        /// Key comes from hashing the token, and IV from hashing that hash, so one token always
        /// yields the same pair.
        /// </summary>
        private void InitializeCrypto(string token)
        {
            Crypt = new Crypto();
            var key = KeyGenerator.GenerateKeyHash(token);
            var IVvalue = KeyGenerator.GenerateKeyHash(key);
            Key = KeyGenerator.CreateKey(key);
            IV = KeyGenerator.CreateKey(IVvalue);
        }

        /// <summary>
        /// True only when DB.Exists finds the id and the file is also on disk.
        /// </summary>
        public bool IsVoiceDataAvailable(string blockId, string subBlockId)
        {
            var id = GenerateEncryptedText(blockId, subBlockId);
            var filepath = VoiceCacheDataPath + id;
            return DB.Exists(GenerateEncryptedText(blockId, subBlockId)) && File.Exists(filepath);
        }
        public void Store(string blockId, string subBlockId, ref byte[] voiceData)
        {
            var id = GenerateEncryptedText(blockId, subBlockId);

            var filepath = VoiceCacheDataPath + id;

            WriteAudioDataToFile(filepath, ref voiceData);

            DB.Insert(id, id);
        }

        public void Retrieve(string blockId, string subBlockId, ref byte[] voiceData)
        {
            var id = GenerateEncryptedText(blockId, subBlockId);

            var filepath = VoiceCacheDataPath + id;

            Crypt.DecryptVoiceDataFile(Key, IV, filepath, ref voiceData);
        }

        public void Delete(string blockId, string subBlockId)
        {
            var id = GenerateEncryptedText(blockId, subBlockId);

            var filepath = VoiceCacheDataPath + id;

            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            DB.Delete(id);
        }

        private void WriteAudioDataToFile(string filepath, ref byte[] voiceData)
        {
            Crypt.EncryptVoiceDataFile(Key, IV, filepath, ref voiceData);
        }

        private string GenerateEncryptedText(string blockId, string subBlockId)
        {
            var key = "SALT_PLACEHOLDER";
            return Crypto.ComputeSha256Hash(blockId + key + subBlockId);
        }
    }
}
