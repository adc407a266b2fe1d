/*
 * Stores one save object as XML in a file named after the namespace under Unity's persistent data
 * path. The XML is DES-encrypted on the way out and decrypted on the way in. Save and Load build
 * the key and IV from the same string, and the file only reads back if both sides match. Errors
 * are caught and logged to the Unity log and the mod console rather than thrown. Load falls back
 * to a fresh SaveData when the file is missing or unreadable, and Remove deletes the file so the
 * next Load starts over.
 */
using MSCLoader;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace RentApartment {
    public class SaveUtility {

        static string modName = typeof(SaveUtility).Namespace;
        static string path = Path.Combine(Application.persistentDataPath, modName + ".xml");

        public static void Save<T>(T saveData) {
            try {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // FileMode.Create replaces any earlier save file instead of appending to it.
                FileStream streamWriter = new FileStream(path, FileMode.Create);

                string key = "SAVE_KEY";

                DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
                // The same ASCII bytes serve as both the DES key and the IV.
                cryptic.Key = ASCIIEncoding.ASCII.GetBytes(key);
                cryptic.IV = ASCIIEncoding.ASCII.GetBytes(key);
                ICryptoTransform encryptor = cryptic.CreateEncryptor();

                // Disposing the CryptoStream flushes the final padded block into the file stream,
                // which must happen before that stream is closed.
                using(CryptoStream cryptoStream = new CryptoStream(streamWriter, encryptor, CryptoStreamMode.Write)) {
                    serializer.Serialize(cryptoStream, saveData);
                }

                streamWriter.Close();
            }
            catch(Exception e) {
                Debug.LogError(e);
                ModConsole.Error(modName + ": " + e);
            }
        }

        public static SaveData Load<T>() {
            try {
                if(File.Exists(path)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    FileStream streamReader = new FileStream(path, FileMode.Open);

                    string key = "SAVE_KEY";

                    DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
                    cryptic.Key = ASCIIEncoding.ASCII.GetBytes(key);
                    cryptic.IV = ASCIIEncoding.ASCII.GetBytes(key);
                    ICryptoTransform decryptor = cryptic.CreateDecryptor();

                    using(CryptoStream cryptoStream = new CryptoStream(streamReader, decryptor, CryptoStreamMode.Read)) {
                        // Any exception raised while reading or decrypting, such as from a damaged
                        // file, goes to the catch below and yields defaults.
                        SaveData loadedData = serializer.Deserialize(cryptoStream) as SaveData;

                        streamReader.Close();
                        return loadedData;
                    }
                }
                // With no save file yet, the mod starts from default values.
                return new SaveData();
            }
            catch(Exception e) {
                Debug.LogError(e);
                ModConsole.Error(modName + ": " + e);
                return new SaveData();
            }
        }

        public static void Remove() {
            if(File.Exists(path)) {
                File.Delete(path);
                ModConsole.Print($"{modName}: Savefile found and deleted, mod is reset.");
            }
            else {
                ModConsole.Print($"{modName}: Savefile not found, mod is already reset.");
            }
        }
    }
}
