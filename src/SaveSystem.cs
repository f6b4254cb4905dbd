/*
 * Key-value store that keeps each value as a JSON string inside one JSON dictionary file under
 * persistentDataPath. The dictionary is read from disk on first access. Each change that alters it
 * rewrites the whole file. An empty or null key throws an ArgumentException. Unreadable files and
 * values that cannot be parsed fall back to empty or default results.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

public class SaveSystem 
{
    readonly JsonSerializer serializer = new JsonSerializer();
    
    readonly string dataFile;

	/// <summary>
	/// Cache filled on first access through dictionary.
	/// </summary>
	Dictionary<string,string> _dict;

	public SaveSystem(string datafile)
	{
		dataFile = datafile;
	}
	/// <summary>
	/// Loads the file once; a null result, as an empty file can give, becomes an empty dictionary.
	/// </summary>
	Dictionary<string,string> dictionary
	{
		get
		{
			if(_dict != null) return _dict;
			_dict = LoadData();
			return _dict ?? (_dict = new Dictionary<string, string>());
		}
	}
    
    /// <summary>
    /// Returns default(T) both for a missing key and for a stored string that cannot be parsed as
    /// T.
    /// </summary>
    public T GetValue<T>(string key)
    {
        if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty!");
        if (!HasKey(key)) return default(T);
        T value;
        try
        {
	        value = JsonConvert.DeserializeObject<T>(dictionary[key]);
        }
        catch (JsonException)
        {
	        value = default(T);
        }
        return value;
    }
    /// <summary>
    /// Gets the value stored in the dictionary under the specified key
    /// </summary>
    /// <typeparam name="T">Type of the stored value</typeparam>
    /// <param name="key">Key used to access the value</param>
    /// <param name="defaultValue">Default value if there is none stored</param>
    /// <returns>Deserialized value or the default value</returns>
    public T GetValue<T>(string key, T defaultValue)
    {
        if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty!");
        if (!dictionary.ContainsKey(key)) return defaultValue;
        try
        {
			return JsonConvert.DeserializeObject<T>(dictionary[key]);
        }
        catch (JsonException)
        {
	        return defaultValue;
        }
    }

    public bool HasKey(string key)
    {
        if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty!");
		return dictionary != null && dictionary.ContainsKey(key);
    }

    /// <summary>
    /// Every call rewrites the file. Loops of self-references are skipped rather than making
    /// serialisation throw.
    /// </summary>
    public void SetValue<T>(string key, T value)
    {
        if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty!");
        var serializerSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
        dictionary[key] = JsonConvert.SerializeObject(value, serializerSettings);
        SaveData();
    }

    public void RemoveKey(string key)
    {
        if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty!");
        if (!dictionary.ContainsKey(key)) return;
        dictionary.Remove(key);
        SaveData();
    }

    /// <summary>
    /// Writes the file once, and only if at least one key was removed. An empty key throws partway
    /// through, leaving earlier removals in memory but unsaved.
    /// </summary>
    public void RemoveKeys(params string[] keys)
    {
        bool modified = false;
        for (int i = 0, c = keys.Length; i < c; ++i)
        {
            if (string.IsNullOrEmpty(keys[i])) throw new ArgumentException("Key cannot be null or empty!");
            if (dictionary.ContainsKey(keys[i]))
            {
                dictionary.Remove(keys[i]);
                modified = true;
            }
        }
        if(modified) SaveData();
    }

    /// <summary>
    /// The first parameter is the key; the stored value is read as a sequence of T.
    /// </summary>
    public bool ValueContains<T>(string value, T search)
    {
		var list = GetValue<IEnumerable<T>>(value);
        return list != null && list.Contains(search);
    }
   
	Dictionary<string, string> LoadData()
    {
        var path = Application.persistentDataPath + "/" + dataFile;
        // Creates a missing file so that the reader can open it; its empty content then produces
        // the fallback.
        if (!File.Exists(path)) File.Create(path).Dispose();
        Debug.Log(path);

        try
        {
            using (var sr = new StreamReader(path))
            using (var reader = new JsonTextReader(sr))
                try
                {
					return serializer.Deserialize<Dictionary<string, string>>(reader);
                }
                catch (JsonException)
                {
					// Malformed JSON or an IO failure gives an empty dictionary instead of an
					// exception.
					return new Dictionary<string, string>();
                }
        }
        catch (IOException)
        {
            return new Dictionary<string, string>();
        }
    }

    void SaveData()
    {
        var path = Application.persistentDataPath + "/" + dataFile;

        if (!File.Exists(path)) File.Create(path).Dispose();
        // StreamWriter replaces the previous file contents.
        using (var sw = new StreamWriter(path))
        using (var writer = new JsonTextWriter(sw))
            serializer.Serialize(writer, dictionary);
    }
}
