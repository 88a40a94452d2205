using System;

[Serializable]
public class LevelData
{
    public int Id;
}
