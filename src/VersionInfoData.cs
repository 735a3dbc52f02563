using UnityEngine;

/// <summary>
/// Data asset holding the version text shown by VersionInfoLabel.
/// </summary>
public class VersionInfoData : ScriptableObject
{
	public string Version;
}
