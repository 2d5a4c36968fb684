using System;
using System.Collections.Generic;

/// <summary>
/// One garden's saved state: its mushrooms and ornaments keyed by guid, level, scene and time of
/// day, the wood box position, and the name the player gave it.
/// </summary>
[Serializable]
public class GardenData
{
    public Dictionary<string, MushRoomData> currentMushrooms = new Dictionary<string, MushRoomData>();
    public Dictionary<string, OrnamentData> currentOraments = new Dictionary<string, OrnamentData>();
    public int level;
    public int sceneIndex;
    public int timeIndex;
    public int currentMushroomNums;
    public float woodBoxPosX;
    public float woodBoxPosY;
    public float coinsSum;
    public string gardenName;
}
