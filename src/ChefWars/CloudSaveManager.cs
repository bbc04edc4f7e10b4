/*
 * Converts generic SaveFile values to and from a compact form for cloud storage: JsonUtility JSON,
 * then UTF-8 bytes, then CLZF2 compression, with Base64 on top for the string form. The platform
 * subclasses call these static helpers, so the encoding is the same whichever backend stores it.
 * Serializing a save with data also records its date in lastCloudSaveDate.
 */
namespace ChefWars
{
    using System;
    using Wellador;
    using System.Text;
    using UnityEngine;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;
    using UnityEngine.Events;
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// This base class only has functions
    /// that do NOT depend on any platform save methods.
    /// Device-specific save methods are found under
    /// CloudSaveMnagerAndroid and CloudSaveManagerIOS
    /// </summary>
    public abstract class CloudSaveManager
    {
        #region Static Members

        /// <summary>
        /// Set from SaveFile.dateSaved each time a save with non-null data is serialized; a save
        /// with null data leaves it unchanged.
        /// </summary>
        public static DateTime lastCloudSaveDate;

        public static SaveFile<O> ConvertStringToSaveFile<O>(string str)
        {
            // expected input string is a base64 encoded
            // byte array that is compressed with CLZF2
            byte[] bytes = Convert.FromBase64String(str);

            return ConvertByteArrayToSaveFile<O>(bytes);
        }

        public static SaveFile<O> ConvertByteArrayToSaveFile<O>(byte[] inputBuffer)
        {
            byte[] decompressedArr = null;

            DebugOverlay.Log("Attempting to convert byte array to save file...");
            DebugOverlay.Log("Input buffer contains: " + Encoding.UTF8.GetString(inputBuffer),
                true, 3);

            int decompressedSize = CLZF2.Decompress(inputBuffer, ref decompressedArr);

            DebugOverlay.Log("After decompression size is: " + decompressedSize);
            Wellador.Debug.Log("After decompression size is: " + decompressedSize);

            // parse decompressed data
            string str = Encoding.UTF8.GetString(decompressedArr);
            DebugOverlay.Log("Decompression successful. Compresed data contains: " +
                str);

            // The Type overload of FromJson returns object, hence the cast back to the requested
            // SaveFile type.
            SaveFile<O> saveFile = (SaveFile<O>) JsonUtility.FromJson(str, 
                typeof(SaveFile<O>));

            return saveFile;
        }

        public static byte[] ConvertSaveFileToByteArray<O>(SaveFile<O> saveFile)
        {
            // Null data, as Android's ClearCloudSaves passes it, yields an empty array, so the
            // stored payload is blanked instead of holding serialized JSON.
            if (saveFile.data == null)
            {
                DebugOverlay.Log("CloudSaveManager: Savefile data is empty. Returning empty byte array.");
                return new byte[0];
            }

            // DateTime.Parse throws on an unparseable dateSaved, which stops the save before
            // anything is compressed.
            lastCloudSaveDate = DateTime.Parse(saveFile.dateSaved);

            string toCompress = JsonUtility.ToJson(saveFile);
            DebugOverlay.Log("Compressing data... Data contains: " + toCompress);
            DebugOverlay.Log("ByteCount before compressing: " + Encoding.UTF8.GetByteCount(toCompress));

            byte[] inputBuffer = Encoding.UTF8.GetBytes(toCompress);

            byte[] outputBuffer = null;

            int outsize = CLZF2.Compress(inputBuffer, ref outputBuffer);

            // CLZF2.Compress reports the compressed length separately, and only that many leading
            // bytes of outputBuffer are the result, so they are copied into an array of exactly
            // that size.
            byte[] compressedResult = new byte[outsize];

            Array.Copy(outputBuffer, compressedResult, outsize);

            DebugOverlay.Log("After compression size is: " + outsize);
            return compressedResult;
        }

        public static string ConvertSaveFileToString<O>(SaveFile<O> saveFile)
        {
            byte[] compRes = ConvertSaveFileToByteArray(saveFile);

            // Base64 makes the compressed bytes storable as text; ConvertStringToSaveFile reverses
            // this step before decompressing.
            string b64 = Convert.ToBase64String(compRes);
            DebugOverlay.Log("Player compressed: " + b64);
            return b64;
        }

        #endregion
    }
}
