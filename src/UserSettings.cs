/*
 * Serializable records. UserSettings bundles per-user fields with an array of LevelStat, and
 * LevelDWWWBT holds name, country, btime and uid.
 */
using System;

[Serializable]
public class UserSettings
{
    public int id;
    public string dui;
    public LevelStat[] lvlst;
    public string name;
    public int bt_type;
    public float st_x;
    public float st_y;
    public float angle;
    public float sel_lev1;
    public int last_lvl;
    public int kod;
}

[Serializable]
public class LevelDWWWBT
{
    public string name;
    public string country;
    public int btime;
    public int uid;
}
