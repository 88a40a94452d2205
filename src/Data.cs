/*
 * Serializable save state holding current and next level ids, a coin count, music, sound and blood
 * toggles that start on, and a list of per-level records.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Data
{
    public int СurrentLevelId;
    public int NextLevelId;
    public int Coins;
    public bool Music = true, Sound = true, Blood = true;

    public List<LevelData> Levels = new List<LevelData>();

    /// <summary>
    /// Scans Levels in order and returns the first record whose Id matches, or null when none
    /// matches or the list is empty.
    /// </summary>
    public LevelData FindLevelDataById(int levelId)
    {
        foreach (LevelData levelData in Levels)
        {
            if (levelData.Id == levelId)
                return levelData;
        }
        return null;
    }
}
