/*
 * A serializable point with x1 and y1 coordinates, used as the element type of LevelDPolys.
 */
using System;

[Serializable]
public class LevelDPolysPositions
{
    public float x1;
    public float y1;
}
