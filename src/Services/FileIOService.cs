/*
 * Stores the app's records in per-user isolated storage: two plain-text records are passed in and
 * out as strings, and several typed lists are serialized to JSON with Json.NET and encrypted with
 * AES under a key and IV the caller supplies. Each record has one file name, built from
 * string-table entries and, for most records, FileSuffix, and a record's loader and saver must
 * build that name the same way to meet. Loads open with OpenOrCreate, so a missing file becomes an
 * empty one, and saves open with Create, so each write replaces the whole file. Encrypted loaders
 * turn any exception into an empty list, while savers let exceptions reach the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TradeTable.Models;

namespace TradeTable.Services
{
    /// <summary>
    /// Its only state is FileSuffix, so one instance can serve every record type; each call gets
    /// the user store again rather than keeping a handle between calls.
    /// </summary>
    public class FileIOService
    {
        /// <summary>
        /// Part of the file name for every record except the one in
        /// LoadVisitorsAsync/SaveVisitorsAsync and the test data file, so different suffixes keep
        /// separate sets of files side by side. It is read at each call, so changing it between a
        /// save and a load makes the load open a different file.
        /// </summary>
        public string FileSuffix;

        /// <summary>
        /// Reads the record that SaveVisitorsAsync writes. This name has no FileSuffix, so it is
        /// shared across suffixes, unlike the record read by LoadDataSetBF.
        /// </summary>
        public async Task<string> LoadVisitorsAsync()
        {
            // Awaiting the started task hands back the text, or rethrows any I/O exception raised
            // by the read, since nothing here catches it.
            return await Task.Factory.StartNew(() =>
            {
                // The user store is scoped to the current user and application, so another user or
                // application that opens the same name gets a different file.
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
                // OpenOrCreate means a first run with no saved file creates an empty one rather
                // than throwing, and the reader then sees no text.
                using (var stream =
                        new IsolatedStorageFileStream(Localization.StringTable.GetString321(), FileMode.OpenOrCreate, userStore))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string text = reader.ReadToEnd();
                        // Null, empty and whitespace-only content all come back as string.Empty,
                        // so a file holding only a newline reads the same as a file that was just
                        // created.
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            return string.Empty;
                        }
                        else
                        {
                            // Any other text is returned exactly as stored, including leading or
                            // trailing whitespace.
                            return text;
                        }
                    }
                }

            });
        }


        /// <summary>
        /// Reads the suffixed record that SaveDataSetBFAsync writes; LoadDataSetBFAsync is the only
        /// caller shown.
        /// </summary>
        private string LoadDataSetBF()
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            // The name is prefix, FileSuffix, then extension: with FileSuffix "A" this opens
            // prefix+"A"+extension, and with "B" a separate file. A null FileSuffix concatenates
            // as nothing, so the name becomes prefix plus extension.
            using (var stream =
                    new IsolatedStorageFileStream(Localization.StringTable.GetString97() + FileSuffix + Localization.StringTable.GetString94(), FileMode.OpenOrCreate, userStore))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string text = reader.ReadToEnd();
                    // As in LoadVisitorsAsync, a new file or one holding only whitespace yields
                    // string.Empty, so the caller needs a single check for no data.
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return text;
                    }
                }
            }
        }


        /// <summary>
        /// Writes the string as given to the unsuffixed record that LoadVisitorsAsync reads. Create
        /// truncates earlier content, so a shorter string leaves no tail of the old one. The result
        /// is true whenever the write completes; a failure comes out as an exception from the
        /// awaited task, never as false.
        /// </summary>
        public async Task<bool> SaveVisitorsAsync(string SaveVisitors)
        {
            return await Task.Factory.StartNew(() =>
            {
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

                using (var stream =
                new IsolatedStorageFileStream(Localization.StringTable.GetString321(), System.IO.FileMode.Create, userStore))
                {
                    // Disposing the writer flushes its buffered text into the file stream before
                    // the outer using closes that stream.
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // A null string writes nothing, leaving an empty file, which
                        // LoadVisitorsAsync then reads back as string.Empty.
                        writer.Write(SaveVisitors);
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Runs the synchronous LoadDataSetBF on a pool thread so the UI thread stays free during
        /// file access.
        /// </summary>
        public async Task<string> LoadDataSetBFAsync()
        {
            // Exceptions from LoadDataSetBF, such as I/O errors, are not caught here and are
            // rethrown at the caller's await.
            return await Task.Factory.StartNew(() => LoadDataSetBF());
        }

        /// <summary>
        /// Writes the file that LoadDataSetBF reads. The name must be built exactly as in
        /// LoadDataSetBF, prefix, FileSuffix, then extension, or the saved data will not be found.
        /// </summary>
        public async Task<bool> SaveDataSetBFAsync(string SaveData)
        {
            return await Task.Factory.StartNew(() =>
            {
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

                using (var stream =
                new IsolatedStorageFileStream(Localization.StringTable.GetString97() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // Because Create truncated the file first, afterwards the file holds
                        // exactly SaveData and nothing from the previous save.
                        writer.Write(SaveData);
                    }
                }

                // True does not report anything beyond the write completing; any failure has
                // already thrown out of the task.
                return true;
            });
        }



        /// <summary>
        /// Passes the Key and IV on to the synchronous group loader running on a pool thread.
        /// </summary>
        public async Task<BindingList<GroupSettingsBF>> LoadDataActiveGroupSettingsBFListEncryptAsync(byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() => LoadDataActiveGroupSettingsBFListEncrypt(Key, IV));
        }


        /// <summary>
        /// Decrypts the group-settings record and deserializes its JSON. Key and IV must be the
        /// ones the saver used. Any failure is caught and gives an empty list: a wrong key or IV
        /// length, a read error, a decryption error or bad JSON. A caller cannot tell a new file
        /// from a corrupt or wrongly keyed one.
        /// </summary>
        public BindingList<GroupSettingsBF> LoadDataActiveGroupSettingsBFListEncrypt(byte[] Key, byte[] IV)
        {
            try
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg =
                            Aes.Create())
                {
                    // The Key setter accepts only 16, 24 or 32 bytes and the IV setter only 16, so
                    // a 20-byte key throws here and the catch below returns an empty list.
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;
                    // The decryptor keeps the object's default mode and padding; the savers create
                    // Aes the same way, so both sides agree on them.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                            IsolatedStorageFile.GetUserStoreForApplication();


                    // The name must use the same prefix, FileSuffix and extension as both
                    // group-settings savers; OpenOrCreate leaves an empty file behind if none was
                    // saved yet.
                    using (var stream =
                            new IsolatedStorageFileStream(Localization.StringTable.GetString93() + FileSuffix + Localization.StringTable.GetString94(), FileMode.OpenOrCreate, userStore))
                    {

                        // Data flows file, then decryption, then text decoding; disposal runs in
                        // reverse, the reader closing the crypto stream and the using above
                        // closing the file stream.
                        using (var cryptoStreamR = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                        using (var srDecrypt = new StreamReader(cryptoStreamR))
                        {
                            string data = srDecrypt.ReadToEnd();
                            // Text equal to this string-table entry is treated as no data and
                            // returns a new empty list without being parsed.
                            if (data == Localization.StringTable.GetString49())
                            {
                                return new BindingList<GroupSettingsBF>();
                            }

                            // A JSON null in the decrypted text yields null here rather than an
                            // empty list; a JSON array fills a new BindingList with its items.
                            return JsonConvert.DeserializeObject<BindingList<GroupSettingsBF>>(data);
                        }
                    }
                }
            }
            catch
            {
                // Every exception from the block above ends here, so this loader never throws and
                // the async wrapper's task never faults.
                return new BindingList<GroupSettingsBF>();
            }
        }


        /// <summary>
        /// Serializes the list to JSON, encrypts it with AES under Key and IV, and overwrites the
        /// group-settings record under the same name the loader opens. Exceptions such as a wrong
        /// key length are not caught and reach the awaiting caller; true comes back only after the
        /// write finishes.
        /// </summary>
        public async Task<bool> SaveDataActiveGroupSettingsBFListEncryptAsync(BindingList<GroupSettingsBF> GroupSetBFList, byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg = Aes.Create())
                {
                    // An invalid Key or IV length throws here, before the file is opened, so the
                    // previous record is left untouched.
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                        IsolatedStorageFile.GetUserStoreForApplication();


                    using (var stream =
                    new IsolatedStorageFileStream(Localization.StringTable.GetString93() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                    {

                        using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        {
                            using (var swEncrypt = new StreamWriter(cryptoStreamW))
                            {
                                // Json.NET writes the BindingList as a JSON array of its items; a
                                // null list is written as the JSON text null, which the loader
                                // returns as null.
                                string SerializedString = JsonConvert.SerializeObject(GroupSetBFList);
                                swEncrypt.Write(SerializedString);
                                // Closing the writer first pushes its buffered text into the
                                // crypto stream.
                                swEncrypt.Close();
                            }
                            // Closing the crypto stream writes the last padded block; if the file
                            // stream closed before this, the final block would be missing and the
                            // record would not decrypt.
                            cryptoStreamW.Close();
                        }
                        userStore.Close();

                    }
                }
                return true;
            });
        }



        /// <summary>
        /// Synchronous counterpart of the async group saver, with the same name, AES setup and
        /// JSON, so either one produces the file the loader reads. Any exception propagates
        /// straight to the caller.
        /// </summary>
        public void SaveDataActiveGroupSettingsBFListEncrypt(BindingList<GroupSettingsBF> GroupSetBFList, byte[] Key, byte[] IV)
        {

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                IsolatedStorageFile userStore =
                    IsolatedStorageFile.GetUserStoreForApplication();


                using (var stream =
                new IsolatedStorageFileStream(Localization.StringTable.GetString93() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                {

                    // The stacked usings dispose the writer first, which closes the crypto stream
                    // and so writes the final padded block before the file stream's own using
                    // closes it.
                    using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(cryptoStreamW))
                    {
                        string SerializedString = JsonConvert.SerializeObject(GroupSetBFList);
                        swEncrypt.Write(SerializedString);
                    }

                }
            }

        }


        /// <summary>
        /// Because the loader it wraps catches everything, this task completes with an empty list
        /// on bad data instead of faulting.
        /// </summary>
        public async Task<BindingList<CryptoCoinSpread>> LoadDataCryptoCoinSpreadListEncryptAsync(byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() => LoadDataCryptoCoinSpreadListEncrypt(Key, IV));
        }



        /// <summary>
        /// Follows the same steps as the group-settings loader, but for the coin-spread record,
        /// whose name differs only in its string-table prefix.
        /// </summary>
        public BindingList<CryptoCoinSpread> LoadDataCryptoCoinSpreadListEncrypt(byte[] Key, byte[] IV)
        {
            try
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg =
                            Aes.Create())
                {
                    // A key or IV of the wrong length throws here and ends in the catch, giving an
                    // empty list.
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                            IsolatedStorageFile.GetUserStoreForApplication();


                    // This prefix has to match the one both coin-spread savers use, or the loader
                    // opens a different, empty file.
                    using (var stream =
                            new IsolatedStorageFileStream(Localization.StringTable.GetString95() + FileSuffix + Localization.StringTable.GetString94(), FileMode.OpenOrCreate, userStore))
                    {

                        using (var cryptoStreamR = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                        using (var srDecrypt = new StreamReader(cryptoStreamR))
                        {
                            string data = srDecrypt.ReadToEnd();
                            // Content equal to the string-table entry counts as no saved spreads.
                            if (data == Localization.StringTable.GetString49())
                            {
                                return new BindingList<CryptoCoinSpread>();
                            }

                            // A key or IV that differs from the one used on save normally makes
                            // decryption or parsing throw, which the catch turns into an empty
                            // list.
                            return JsonConvert.DeserializeObject<BindingList<CryptoCoinSpread>>(data);
                        }
                    }
                }
            }
            catch
            {
                // This loader never throws; errors and missing data look the same to the caller.
                return new BindingList<CryptoCoinSpread>();
            }
        }


        /// <summary>
        /// Async saver for the coin-spread record; it writes the same name and format as the
        /// synchronous saver, so the loader reads either one's output.
        /// </summary>
        public async Task<bool> SaveDataCryptoCoinSpreadListEncryptAsync(BindingList<CryptoCoinSpread> CCSList, byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                        IsolatedStorageFile.GetUserStoreForApplication();


                    using (var stream =
                    new IsolatedStorageFileStream(Localization.StringTable.GetString95() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                    {

                        using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new StreamWriter(cryptoStreamW))
                        {
                            // The JSON is produced before any bytes are encrypted, so a
                            // serialization error throws with the file already truncated by
                            // Create.
                            string SerializedString = JsonConvert.SerializeObject(CCSList);
                            swEncrypt.Write(SerializedString);
                        }

                    }
                    userStore.Close();
                }
                return true;
            });

        }


        /// <summary>
        /// Synchronous coin-spread saver. It returns true once the write completes; failures
        /// surface as exceptions, not as false.
        /// </summary>
        public bool SaveDataCryptoCoinSpreadListEncrypt(BindingList<CryptoCoinSpread> CCSList, byte[] Key, byte[] IV)
        {
            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                IsolatedStorageFile userStore =
                    IsolatedStorageFile.GetUserStoreForApplication();


                using (var stream =
                new IsolatedStorageFileStream(Localization.StringTable.GetString95() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                {

                    // Disposing the writer closes the crypto stream, which emits the final padded
                    // block before the file stream closes.
                    using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(cryptoStreamW))
                    {
                        string SerializedString = JsonConvert.SerializeObject(CCSList);
                        swEncrypt.Write(SerializedString);
                    }

                }
            }
            return true;
        }



        /// <summary>
        /// The decrypting logic sits inside the task itself, with no synchronous counterpart. The
        /// try is also inside the task, so every failure completes the task with an empty list
        /// instead of faulting it.
        /// </summary>
        public async Task<BindingList<UnpairedMistake>> LoadUnpairedMistakeListEncryptAsync(byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Create an Aes object
                    // with the specified key and IV.
                    using (Aes aesAlg =
                                Aes.Create())
                    {
                        aesAlg.Key = Key;
                        aesAlg.IV = IV;
                        ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                        IsolatedStorageFile userStore =
                                IsolatedStorageFile.GetUserStoreForApplication();


                        using (var stream =
                                new IsolatedStorageFileStream(Localization.StringTable.GetString322() + FileSuffix + Localization.StringTable.GetString94(), FileMode.OpenOrCreate, userStore))
                        {

                            using (var cryptoStreamR = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                            using (var srDecrypt = new StreamReader(cryptoStreamR))
                            {
                                string data = srDecrypt.ReadToEnd();
                                // Matching the string-table entry means no saved mistakes, giving
                                // an empty list without parsing.
                                if (data == Localization.StringTable.GetString49())
                                {
                                    return new BindingList<UnpairedMistake>();
                                }

                                return JsonConvert.DeserializeObject<BindingList<UnpairedMistake>>(data);
                            }
                        }
                    }
                }
                catch
                {
                    return new BindingList<UnpairedMistake>();
                }
            });
        }



        /// <summary>
        /// Encrypts the JSON of the list into the record that LoadUnpairedMistakeListEncryptAsync
        /// reads. Exceptions are not caught, so a bad key faults the returned task.
        /// </summary>
        public async Task<bool> SaveUnpairedMistakeListEncryptAsync(BindingList<UnpairedMistake> UnpairedMistakeList, byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                        IsolatedStorageFile.GetUserStoreForApplication();


                    using (var stream =
                    new IsolatedStorageFileStream(Localization.StringTable.GetString322() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                    {

                        using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new StreamWriter(cryptoStreamW))
                        {
                            // Serialization happens inside the writer's using, after Create has
                            // already emptied the file.
                            string SerializedString = JsonConvert.SerializeObject(UnpairedMistakeList);
                            swEncrypt.Write(SerializedString);
                        }

                    }
                }
                return true;
            });
        }



        /// <summary>
        /// Loads the error-position record with the same decrypt, sentinel and JSON steps as the
        /// other loaders; the try sits inside the task, so the task always completes with a list.
        /// </summary>
        public async Task<BindingList<ErrSinglePosition>> LoadDataErrSinglePositionListEncryptAsync(byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Create an Aes object
                    // with the specified key and IV.
                    using (Aes aesAlg =
                                Aes.Create())
                    {
                        aesAlg.Key = Key;
                        aesAlg.IV = IV;
                        ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                        IsolatedStorageFile userStore =
                                IsolatedStorageFile.GetUserStoreForApplication();


                        using (var stream =
                                new IsolatedStorageFileStream(Localization.StringTable.GetString323() + FileSuffix + Localization.StringTable.GetString94(), FileMode.OpenOrCreate, userStore))
                        {

                            using (var cryptoStreamR = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                            using (var srDecrypt = new StreamReader(cryptoStreamR))
                            {
                                string data = srDecrypt.ReadToEnd();
                                if (data == Localization.StringTable.GetString49())
                                {
                                    return new BindingList<ErrSinglePosition>();
                                }

                                // A JSON null yields a null list here, unlike every failure path,
                                // which yields an empty list.
                                return JsonConvert.DeserializeObject<BindingList<ErrSinglePosition>>(data);
                            }
                        }
                    }
                }
                catch
                {
                    return new BindingList<ErrSinglePosition>();
                }
            });
        }


        /// <summary>
        /// Writes the error-position list encrypted under Key and IV to the name its loader opens.
        /// It returns true once the write finishes, and a failure faults the task instead.
        /// </summary>
        public async Task<bool> SaveDataErrSinglePositionListEncryptAsync(BindingList<ErrSinglePosition> ErrSinglePositionList, byte[] Key, byte[] IV)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                        IsolatedStorageFile.GetUserStoreForApplication();


                    using (var stream =
                    new IsolatedStorageFileStream(Localization.StringTable.GetString323() + FileSuffix + Localization.StringTable.GetString94(), System.IO.FileMode.Create, userStore))
                    {

                        using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new StreamWriter(cryptoStreamW))
                        {
                            // The list is serialized in full before encryption starts, so later
                            // changes to the list do not affect what was written.
                            string SerializedString = JsonConvert.SerializeObject(ErrSinglePositionList);
                            swEncrypt.Write(SerializedString);
                        }

                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Reads the test-data record. Because its name has no FileSuffix, every suffix reads the
        /// same file. It decrypts, checks the sentinel and parses JSON like the other loaders, and
        /// returns an empty list on any failure.
        /// </summary>
        public BindingList<TestData> LoadTestDataListEncrypt(byte[] Key, byte[] IV)
        {
            try
            {
                // Create an Aes object
                // with the specified key and IV.
                using (Aes aesAlg =
                            Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    IsolatedStorageFile userStore =
                            IsolatedStorageFile.GetUserStoreForApplication();


                    using (var stream =
                            new IsolatedStorageFileStream(Localization.StringTable.GetString96(), FileMode.OpenOrCreate, userStore))
                    {

                        using (var cryptoStreamR = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                        using (var srDecrypt = new StreamReader(cryptoStreamR))
                        {
                            string data = srDecrypt.ReadToEnd();
                            if (data == Localization.StringTable.GetString49())
                            {
                                return new BindingList<TestData>();
                            }

                            // A JSON null yields null here, not an empty list.
                            return JsonConvert.DeserializeObject<BindingList<TestData>>(data);
                        }
                    }
                }
            }
            catch
            {
                return new BindingList<TestData>();
            }
        }



        /// <summary>
        /// Encrypts the test-data list into the one unsuffixed test-data file, replacing what was
        /// there. It has no return value, so failure is reported only by an exception.
        /// </summary>
        public void SaveTestDataListEncrypt(BindingList<TestData> TestDataList, byte[] Key, byte[] IV)
        {

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                // A Key or IV of invalid length throws here, before Create opens and truncates the
                // existing test-data file.
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                IsolatedStorageFile userStore =
                    IsolatedStorageFile.GetUserStoreForApplication();


                using (var stream =
                new IsolatedStorageFileStream(Localization.StringTable.GetString96(), System.IO.FileMode.Create, userStore))
                {

                    using (var cryptoStreamW = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(cryptoStreamW))
                    {
                        // Json.NET writes the list as a JSON array; a null list becomes the JSON
                        // text null, which the loader returns as null.
                        string SerializedString = JsonConvert.SerializeObject(TestDataList);
                        // The write reaches the file fully only when the stacked usings dispose
                        // the writer and then the crypto stream, which adds the final padded
                        // block.
                        swEncrypt.Write(SerializedString);
                    }

                }
            }
        }


    }
}
