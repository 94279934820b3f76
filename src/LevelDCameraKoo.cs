/*
 * A serializable record of x1 and y1 coordinates and a size.
 */
using System;

[Serializable]
public class LevelDCameraKoo
{
    public float x1;
    public float y1;
    public float size;
}
