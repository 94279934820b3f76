/*
 * A serializable record of a name, x1 and y1 coordinates and an angle.
 */
using System;

[Serializable]
public class LevelDPO
{

    public float x1;
    public float y1;
    public float angle;
    public string name;
}
