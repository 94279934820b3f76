/*
 * A serializable record that holds a single integer field, t.
 */
using System;

[Serializable]
public class LevelStat
{
    public int t;
}
