using System;

/// <summary>
/// A tile window of x by y; the tile arrays store the top row first.
/// </summary>
[Serializable]
public class Pattern
{
    public int x;
    public int y;
    public uint[] tileIdsBefore;
    public uint[] tileIdsAfter;
    public float radius;
    public float reservedRadius;
}
