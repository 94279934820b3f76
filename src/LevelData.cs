/*
 * Serializable shapes for level JSON read and written with JsonUtility: start point, camera entry,
 * collectible points, ground outlines, placed objects and best times in ticks.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public LevelDStartKoo startkoo;
    public LevelDCameraKoo camerakoo;
    public LevelDInopas[] inopas;
    public LevelDPolys[] polys;
    public LevelDPO[] po;
    public LevelDBestTimes[] besttimes;
}

[System.Serializable]
public class LevelDBestTimes
{
    public float bt;
}

[System.Serializable]
public class LevelDStartKoo
{
    public float x1;
    public float y1;
}

[System.Serializable]
public class LevelDInopas
{
    public float x1;
    public float y1;
}
