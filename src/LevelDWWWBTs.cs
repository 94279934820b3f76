/*
 * A serializable wrapper around an array of LevelDWWWBT entries, which UserSettings.cs declares.
 */
using System;

[Serializable]
public class LevelDWWWBTs
{
    public LevelDWWWBT[] wwwbts;
}
