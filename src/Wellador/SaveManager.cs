using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// Keeps each save as a SaveFile in its own file under the persistent data path, as JSON or,
    /// when encrypted, as the marker followed by the AES-encrypted JSON in base 64.
    /// </summary>
    public static class SaveManager
    {
        const string ENCRYPTED_MARKER = "ENCRYPTED:";

        private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("Wellador.SaveManager"));

        // Writes the save and gives back the file written.
        public static SaveFile<T> Save<T>(string saveId, T data, bool performEncryption = true)
        {
            SaveFile<T> saveFile = new SaveFile<T>();
            saveFile.data = data;
            saveFile.dateSaved = DateTime.Now.ToString("o");

            string text = JsonUtility.ToJson(saveFile);
            if (performEncryption) {
                using (Aes aes = Aes.Create()) {
                    aes.Key = _key;
                    byte[] encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                    byte[] bytes = new byte[aes.IV.Length + encrypted.Length];
                    aes.IV.CopyTo(bytes, 0);
                    encrypted.CopyTo(bytes, aes.IV.Length);
                    text = ENCRYPTED_MARKER + Convert.ToBase64String(bytes);
                }
            }

            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(GetSavePath(saveId), text);
            return saveFile;
        }

        // The save, encrypted or not; null when there is none.
        public static SaveFile<T> Load<T>(string saveId)
        {
            string path = GetSavePath(saveId);
            if (!File.Exists(path)) {
                return null;
            }

            string text = File.ReadAllText(path);
            if (text.StartsWith(ENCRYPTED_MARKER)) {
                byte[] bytes = Convert.FromBase64String(text.Substring(ENCRYPTED_MARKER.Length));
                using (Aes aes = Aes.Create()) {
                    aes.Key = _key;
                    int ivLength = aes.BlockSize / 8;
                    text = Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(ivLength), bytes.AsSpan(0, ivLength)));
                }
            }

            return JsonUtility.FromJson<SaveFile<T>>(text);
        }

        // A save written either way is found, whatever isEncrypted says.
        public static bool HasExistingSave<T>(string saveId, bool isEncrypted = false)
        {
            return File.Exists(GetSavePath(saveId));
        }

        public static void ClearSave(string saveId)
        {
            string path = GetSavePath(saveId);
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }

        private static string GetSavePath(string saveId)
        {
            return Path.Combine(Application.persistentDataPath, saveId + ".save");
        }
    }
}
