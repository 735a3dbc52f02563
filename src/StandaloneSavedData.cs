/*
 * Serializable record of users, level info, current user, a normalized selection point and
 * settings version.
 */
using System;

[Serializable]
public class StandaloneSavedData
{
    public PlayerSettings.DictUsers Users;
    public PlayerSettings.DictLevelsInfo LevelsInfo;
    public string CurrentUser;
    public float UserSelectionNormX;
    public float UserSelectionNormY;
    public int SettingsVersion;
}
