/*
 * Holds one player's coins, stones and four typed key/value tables in memory, and turns them into
 * a byte file and back. Coins and stones each keep a second, scaled copy, and the public setters
 * only take a new value while the plain and scaled values still agree; otherwise the plain value
 * is restored from the copy. Every real change bumps a counter that Save clears, so modified tells
 * whether there are unsaved changes. Load reads the file through KFileManager, XORs it with
 * KFileUtils.profilesCode and parses the sections in the same order WriteToStreamAndEncrypt writes
 * them. Merge folds another profile into this one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class KProfiles
{
    /// <summary>
    /// Whether this profile came from, or is to be saved to, the server; set by Load and by
    /// Save(bool).
    /// </summary>
    private bool _saveServer;
    /// <summary>
    /// Passed by ref to KFileManager.WriteAllBytes in Save, so that call may replace it.
    /// </summary>
    private DateTime _saveServerDate;

    private int _coin;
    private int _stone;
    /// <summary>
    /// Scaled shadows of _coin and _stone; see coinVerify for how they are kept and read.
    /// </summary>
    private double _coinVerify;
    private double _stoneVerify;

    /// <summary>
    /// Changes since construction, load or the last Save; it is only ever tested against zero.
    /// </summary>
    private int _modifyCount;

    /// <summary>
    /// Written first in the file; the setter ignores null or empty values, so this never becomes
    /// null.
    /// </summary>
    private string _profilesUid = string.Empty;

    private Dictionary<string, int> _intTable = new Dictionary<string, int>();
    private Dictionary<string, long> _longTable = new Dictionary<string, long>();
    private Dictionary<string, float> _floatTable = new Dictionary<string, float>();
    private Dictionary<string, string> _stringTable = new Dictionary<string, string>();

    public KProfiles()
    {
        // Starting coins and stones go through the shadow setters, which do not touch the counter,
        // so a new profile reads as unmodified.
        _modifyCount = 0;
        coinVerify = 2000;
        stoneVerify = 0;
    }

    public bool modified
    {
        get { return _modifyCount > 0; }
    }

    public bool saveToServer
    {
        get { return _saveServer; }
        set { _saveServer = value; }
    }

    public String profilesUdid
    {
        get { return _profilesUid; }
        set
        {
            if (!String.IsNullOrEmpty(value))
            {
                _profilesUid = value;
            }
        }
    }

    public DateTime serverSaveDate
    {
        get { return _saveServerDate; }
        set { _saveServerDate = value; }
    }

    public int coin
    {
        get { return _coin; }
        // The write only goes through while _coin still matches its shadow. In that case both are
        // updated and a change is counted, even when the value is unchanged.
        set
        {
            if (verifyCoin)
            {
                coinVerify = value;
                ++_modifyCount;
            }
            else
            {
                // Assigning the getter's result back to the setter rewrites _coin from the scaled
                // copy. This undoes a change made to _coin alone, and nothing is counted.
                coinVerify = coinVerify;
            }
        }
    }

    public int stone
    {
        get { return _stone; }
        // Same check-and-restore scheme as coin, using the stone shadow.
        set
        {
            if (verifyStone)
            {
                stoneVerify = value;
                ++_modifyCount;
            }
            else
            {
                stoneVerify = stoneVerify;
            }
        }
    }

    /// <summary>
    /// The setter stores the value plainly and multiplied by the larger factor; the getter
    /// multiplies back by the smaller factor and truncates. The two factors multiply to just over
    /// 1, so 100 is kept as about 161.803 and read back as 100. The constructor, DeleteAll and the
    /// file reader assign here directly, so those paths skip both the check and the change count.
    /// </summary>
    private int coinVerify
    {
        get { return (int) (_coinVerify*0.61803398875); }
        set
        {
            _coin = value;
            _coinVerify = value*1.61803398875;
        }
    }

    private int stoneVerify
    {
        get { return (int) (_stoneVerify*0.61803398875); }
        set
        {
            _stone = value;
            _stoneVerify = value*1.61803398875;
        }
    }

    private bool verifyCoin
    {
        // Both sides are ints, so a difference below 1 means they are equal.
        get { return Math.Abs(coinVerify - coin) < 1; }
    }

    private bool verifyStone
    {
        get { return Math.Abs(stoneVerify - stone) < 1; }
    }

    public bool HasKey(String key)
    {
        // The same key may sit in several tables at once; any match counts.
        return _intTable.ContainsKey(key) || _longTable.ContainsKey(key) || _floatTable.ContainsKey(key) ||
               _stringTable.ContainsKey(key);
    }

    /// <summary>
    /// Removes the key from every table holding it and counts one change per table removed from.
    /// </summary>
    public void DeleteKey(String key)
    {
        if (_intTable.ContainsKey(key))
        {
            _intTable.Remove(key);
            ++_modifyCount;
        }
        if (_longTable.ContainsKey(key))
        {
            _longTable.Remove(key);
            ++_modifyCount;
        }
        if (_floatTable.ContainsKey(key))
        {
            _floatTable.Remove(key);
            ++_modifyCount;
        }
        if (_stringTable.ContainsKey(key))
        {
            _stringTable.Remove(key);
            ++_modifyCount;
        }
    }

    /// <summary>
    /// Zeroes coins and stones through the shadows, empties all tables and counts a single change;
    /// the uid is kept.
    /// </summary>
    public void DeleteAll()
    {
        coinVerify = 0;
        stoneVerify = 0;

        _intTable.Clear();
        _longTable.Clear();
        _floatTable.Clear();
        _stringTable.Clear();
        ++_modifyCount;
    }

    /// <summary>
    /// A missing key gives 0 here and the caller's default in the overload; a null key makes
    /// Dictionary throw.
    /// </summary>
    public int GetInt(String key)
    {
        int val;
        if (_intTable.TryGetValue(key, out val))
        {
            return val;
        }
        return 0;
    }

    public int GetInt(String key, int defaultValue)
    {
        int val;
        if (_intTable.TryGetValue(key, out val))
        {
            return val;
        }
        return defaultValue;
    }

    /// <summary>
    /// Null or empty keys are ignored. Storing the value already held is not counted, so modified
    /// stays false; a new key or a different value counts one change.
    /// </summary>
    public void SetInt(String key, int value)
    {
        if (String.IsNullOrEmpty(key))
        {
            return;
        }
        int val;
        if (_intTable.TryGetValue(key, out val))
        {
            if (value != val)
            {
                _intTable[key] = value;
                ++_modifyCount;
            }
        }
        else
        {
            _intTable.Add(key, value);
            ++_modifyCount;
        }
    }

    public long GetLong(String key)
    {
        long val;
        if (_longTable.TryGetValue(key, out val))
        {
            return val;
        }
        return 0;
    }

    public long GetLong(String key, long defaultValue)
    {
        long val;
        if (_longTable.TryGetValue(key, out val))
        {
            return val;
        }
        return defaultValue;
    }

    /// <summary>
    /// Same rules as SetInt, on the long table.
    /// </summary>
    public void SetLong(String key, long value)
    {
        if (String.IsNullOrEmpty(key))
        {
            return;
        }
        long val;
        if (_longTable.TryGetValue(key, out val))
        {
            if (value != val)
            {
                _longTable[key] = value;
                ++_modifyCount;
            }
        }
        else
        {
            _longTable.Add(key, value);
            ++_modifyCount;
        }
    }

    public float GetFloat(String key)
    {
        float val;
        if (_floatTable.TryGetValue(key, out val))
        {
            return val;
        }
        return 0.0f;
    }

    public float GetFloat(String key, float defalutValue)
    {
        float val;
        if (_floatTable.TryGetValue(key, out val))
        {
            return val;
        }
        return defalutValue;
    }

    /// <summary>
    /// Same rules as SetInt, on the float table.
    /// </summary>
    public void SetFloat(String key, float value)
    {
        if (String.IsNullOrEmpty(key))
        {
            return;
        }
        float val;
        if (_floatTable.TryGetValue(key, out val))
        {
            if (value != val)
            {
                _floatTable[key] = value;
                ++_modifyCount;
            }
        }
        else
        {
            _floatTable.Add(key, value);
            ++_modifyCount;
        }
    }

    public string GetString(String key)
    {
        string val;
        if (_stringTable.TryGetValue(key, out val))
        {
            return val;
        }
        return String.Empty;
    }

    public string GetString(String key, String defaultValue)
    {
        string val;
        if (_stringTable.TryGetValue(key, out val))
        {
            return val;
        }
        return defaultValue;
    }

    /// <summary>
    /// Same rules as SetInt, on the string table.
    /// </summary>
    public void SetString(String key, String value)
    {
        if (String.IsNullOrEmpty(key))
        {
            return;
        }
        string val;
        if (_stringTable.TryGetValue(key, out val))
        {
            if (value != val)
            {
                _stringTable[key] = value;
                ++_modifyCount;
            }
        }
        else
        {
            _stringTable.Add(key, value);
            ++_modifyCount;
        }
    }

    /// <summary>
    /// Returns null when nothing was read, or when reading or parsing throws.
    /// </summary>
    public static KProfiles Load()
    {
        try
        {
            bool isFromServer;
            DateTime lastOpTime;
            // The out values say where the bytes came from and when; they are copied onto the
            // loaded profile.
            byte[] bytes = KFileManager.ReadAllBytes(KFileUtils.profilesFile, true, out isFromServer, out lastOpTime);
            if (bytes != null && bytes.Length > 0)
            {
                return Load(bytes, isFromServer, lastOpTime);
            }
        }
        catch (Exception)
        {
            // ignored
        }

        return null;
    }

    /// <summary>
    /// Decrypts the passed array in place, so the caller's bytes are changed, then parses them into
    /// a fresh profile. It does not catch exceptions itself.
    /// </summary>
    public static KProfiles Load(byte[] bytes, bool isServer, DateTime serverDate)
    {
        KProfiles profiles = null;
        Decrypt(KFileUtils.profilesCode, bytes);
        using (MemoryStream memoryStream = new MemoryStream(bytes))
        {
            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
            {
                KProfiles temp = new KProfiles();
                ReadProfiles(temp, binaryReader, memoryStream);
                temp.saveToServer = isServer;
                temp.serverSaveDate = serverDate;
                profiles = temp;
            }
        }
        return profiles;
    }

    /// <summary>
    /// Sections follow the order WriteToStream uses: uid string, coin and stone ints, then the int,
    /// long, float and string tables, each an Int32 count followed by key/value pairs. When too few
    /// bytes remain for a section header, reading stops and the rest keep their defaults. An
    /// exception inside a section is swallowed; entries read before it are kept and the next
    /// section starts wherever the stream stopped.
    /// </summary>
    private static void ReadProfiles(KProfiles profiles, BinaryReader binaryReader, MemoryStream memoryStream)
    {
        try
        {
            profiles.profilesUdid = binaryReader.ReadString();
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            // Eight bytes are the two Int32 values; a shorter file keeps the constructor's 2000
            // and 0.
            if ((memoryStream.Length - memoryStream.Position) < 8)
                return;
            // The shadow setters take these values without the check or the counter, so a loaded
            // profile starts unmodified.
            profiles.coinVerify = binaryReader.ReadInt32();
            profiles.stoneVerify = binaryReader.ReadInt32();
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            if ((memoryStream.Length - memoryStream.Position) < 4)
                return;
            int num = binaryReader.ReadInt32();
            for (int i = 0; i < num; ++i)
            {
                var key = binaryReader.ReadString();
                var val = binaryReader.ReadInt32();
                // Indexer assignment, so a repeated key overwrites instead of throwing.
                profiles._intTable[key] = val;
            }
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            if ((memoryStream.Length - memoryStream.Position) < 4)
                return;
            int num = binaryReader.ReadInt32();
            for (int i = 0; i < num; ++i)
            {
                var key = binaryReader.ReadString();
                var val = binaryReader.ReadInt64();
                profiles._longTable[key] = val;
            }
        }
        catch (Exception)
        {
            // ignored
        }


        try
        {
            if ((memoryStream.Length - memoryStream.Position) < 4)
                return;
            int num = binaryReader.ReadInt32();
            for (int i = 0; i < num; ++i)
            {
                var key = binaryReader.ReadString();
                var val = binaryReader.ReadSingle();
                profiles._floatTable[key] = val;
            }
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            if ((memoryStream.Length - memoryStream.Position) < 4)
                return;
            int num = binaryReader.ReadInt32();
            for (int i = 0; i < num; ++i)
            {
                var key = binaryReader.ReadString();
                var val = binaryReader.ReadString();
                profiles._stringTable[key] = val;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Serialises into the stream, then XORs the stream's whole underlying buffer in place.
    /// </summary>
    public void WriteToStreamAndEncrypt(MemoryStream stream)
    {
        WriteToStream(stream);
        Encrypt(KFileUtils.profilesCode, stream.GetBuffer());
    }

    /// <summary>
    /// Each section is in its own try. If one throws, the later sections are left out and the
    /// current length is returned; the reader's remaining-bytes checks then stop at that point.
    /// Disposing the BinaryWriter also closes the stream.
    /// </summary>
    private long WriteToStream(MemoryStream stream)
    {
        using (BinaryWriter binaryWriter = new BinaryWriter(stream))
        {
            try
            {
                // BinaryWriter prefixes strings with their length, which is what ReadString
                // expects.
                binaryWriter.Write(_profilesUid);
            }
            catch (Exception)
            {
                return stream.Length;
            }

            try
            {
                // Writes the ints read back from the shadows, four bytes each.
                binaryWriter.Write(coinVerify);
                binaryWriter.Write(stoneVerify);
            }
            catch (Exception)
            {
                return stream.Length;
            }

            try
            {
                binaryWriter.Write((Int32) _intTable.Count);
                foreach (var item in _intTable)
                {
                    binaryWriter.Write(item.Key);
                    binaryWriter.Write(item.Value);
                }
            }
            catch (Exception)
            {
                return stream.Length;
            }

            try
            {
                binaryWriter.Write((Int32) _longTable.Count);
                foreach (var item in _longTable)
                {
                    binaryWriter.Write(item.Key);
                    binaryWriter.Write(item.Value);
                }
            }
            catch (Exception)
            {
                return stream.Length;
            }

            try
            {
                binaryWriter.Write((Int32) _floatTable.Count);
                foreach (var item in _floatTable)
                {
                    binaryWriter.Write(item.Key);
                    binaryWriter.Write(item.Value);
                }
            }
            catch (Exception)
            {
                return stream.Length;
            }

            try
            {
                binaryWriter.Write((Int32) _stringTable.Count);
                foreach (var item in _stringTable)
                {
                    binaryWriter.Write(item.Key);
                    binaryWriter.Write(item.Value);
                }
            }
            catch (Exception)
            {
                return stream.Length;
            }
            return stream.Length;
        }
    }

    /// <summary>
    /// XORs every byte of data with the key's characters in turn, restarting the key when it runs
    /// out. With key "ab", bytes get 'a', 'b', 'a' and so on. Each char is XORed in full and the
    /// result cut to its low eight bits.
    /// </summary>
    private static void Obfuscate(string udid, byte[] data, int offset, int length)
    {
        int length2 = data.Length;
        int length3 = udid.Length;
        int i = 0;
        int num = 0;
        while (i < length2)
        {
            num = ((num < length3) ? num : 0);
            data[i] = (byte) (data[i] ^ udid[num]);
            i++;
            num++;
        }
    }

    /// <summary>
    /// Encrypt and Decrypt run the same XOR, which undoes itself when applied twice with the same
    /// key.
    /// </summary>
    private static void Encrypt(string udid, byte[] data)
    {
        Obfuscate(udid, data, 0, data.Length);
    }

    private static void Decrypt(string udid, byte[] data)
    {
        Obfuscate(udid, data, 0, data.Length);
    }

    /// <summary>
    /// Int, long and float entries take the larger of the two values, keys found only in the other
    /// profile are added, and string entries are added only when absent here, so local strings win.
    /// Each change is counted.
    /// </summary>
    public void Merge(KProfiles other)
    {
        foreach (var item in other._intTable)
        {
            int val;
            if (_intTable.TryGetValue(item.Key, out val))
            {
                // For example, local 5 and other 8 give 8, while local 8 and other 5 stay 8.
                if (item.Value > val)
                {
                    _intTable[item.Key] = item.Value;
                    ++_modifyCount;
                }
            }
            else
            {
                _intTable[item.Key] = item.Value;
                ++_modifyCount;
            }
        }
        foreach (var item in other._longTable)
        {
            long val;
            if (_longTable.TryGetValue(item.Key, out val))
            {
                if (item.Value > val)
                {
                    _longTable[item.Key] = item.Value;
                    ++_modifyCount;
                }
            }
            else
            {
                _longTable[item.Key] = item.Value;
                ++_modifyCount;
            }
        }
        foreach (var item in other._floatTable)
        {
            float val;
            if (_floatTable.TryGetValue(item.Key, out val))
            {
                if (item.Value > val)
                {
                    _floatTable[item.Key] = item.Value;
                    ++_modifyCount;
                }
            }
            else
            {
                _floatTable[item.Key] = item.Value;
                ++_modifyCount;
            }
        }
        foreach (var item in other._stringTable)
        {
            string val;
            if (!_stringTable.TryGetValue(item.Key, out val))
            {
                _stringTable[item.Key] = item.Value;
                ++_modifyCount;
            }
        }
    }

    /// <summary>
    /// Moves an int from PlayerPrefs into the table through SetInt, then deletes it from
    /// PlayerPrefs; a key PlayerPrefs lacks is left alone.
    /// </summary>
    private void MigrateInt(String key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            SetInt(key, PlayerPrefs.GetInt(key));
            PlayerPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Copies the table value back to PlayerPrefs and leaves it in the table as well.
    /// </summary>
    private void UnmigrateInt(String key)
    {
        int val;
        if (_intTable.TryGetValue(key, out val))
        {
            PlayerPrefs.SetInt(key, val);
        }
    }

    /// <summary>
    /// Float counterpart of MigrateInt.
    /// </summary>
    private void MigrateFloat(String key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            SetFloat(key, PlayerPrefs.GetFloat(key));
            PlayerPrefs.DeleteKey(key);
        }
    }

    private void UnmigrateFloat(String key)
    {
        float val;
        if (_floatTable.TryGetValue(key, out val))
        {
            PlayerPrefs.SetFloat(key, val);
        }
    }

    /// <summary>
    /// String counterpart of MigrateInt.
    /// </summary>
    private void MigrateString(String key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            SetString(key, PlayerPrefs.GetString(key));
            PlayerPrefs.DeleteKey(key);
        }
    }

    private void UnmigrateString(String key)
    {
        string val;
        if (_stringTable.TryGetValue(key, out val))
        {
            PlayerPrefs.SetString(key, val);
        }
    }

    public void Save()
    {
        Save(false);
    }

    /// <summary>
    /// The counter is cleared and the server flag recorded before serialising, then the encrypted
    /// buffer goes to KFileManager. Any exception is logged with the uid and swallowed; the counter
    /// stays cleared even then.
    /// </summary>
    public void Save(bool saveToServer)
    {
        try
        {
            using (var stream = new MemoryStream())
            {
                _modifyCount = 0;
                _saveServer = saveToServer;
                WriteToStreamAndEncrypt(stream);
                // Flag and date are both passed by ref, so the file manager may change the local
                // flag and the stored date.
                KFileManager.WriteAllBytes(KFileUtils.profilesFile, stream.ToArray(), ref saveToServer,
                                           ref _saveServerDate);
            }
        }
        catch (Exception e)
        {
            KLog.LogError("Error saving profiles (" + _profilesUid + "): " + e.Message);
        }
    }
}
