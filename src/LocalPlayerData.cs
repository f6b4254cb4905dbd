/*
 * Player profile kept as a lazy singleton. The first use of Instance reads the JSON file under
 * persistentDataPath, or creates a profile named "Player" if there is no file. Save writes all
 * serialisable fields back to that file.
 */
using System.IO;
using UnityEngine;

public class LocalPlayerData
{
	private const string fileName = "PlayerData";

	private static LocalPlayerData instance;
	/// <summary>
	/// The file is read only once; after that every call returns the same object.
	/// </summary>
	public static LocalPlayerData Instance => instance ?? (instance = InitPlayer());
	private static string filePath => Application.persistentDataPath + "/" + fileName;

	public string name;
	public ColorBumpColor color;

	public LocalPlayer player;

	public int kills;
	public bool firstRunAdShown;

	static LocalPlayerData InitPlayer()
	{
		return File.Exists(filePath) ? JsonUtility.FromJson<LocalPlayerData>(File.ReadAllText(filePath)) : new LocalPlayerData("Player");
	}

	LocalPlayerData(string name)
	{
		this.name = name;
	}

	public void Save()
	{
		File.WriteAllText(filePath, JsonUtility.ToJson(this));
	}

	/// <summary>
	/// Lets the profile be passed wherever a FakeMultiMatch.Player is expected, carrying only the
	/// name.
	/// </summary>
	public static implicit operator FakeMultiMatch.Player(LocalPlayerData localPlayerData)
	{
		return new FakeMultiMatch.Player(localPlayerData.name, true);
	}
}
