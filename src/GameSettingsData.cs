/*
 * Serializable record of an install time string and whether install data was saved.
 */
using System;

[Serializable]
public class GameSettingsData
{
	public string binaryInstallTime;
	public bool installDataSaved;
}
