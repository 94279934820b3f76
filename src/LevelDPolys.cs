/*
 * A serializable wrapper that holds an array of LevelDPolysPositions points.
 */
using System;

[Serializable]
public class LevelDPolys
{

    public LevelDPolysPositions[] polyspositions;
}
