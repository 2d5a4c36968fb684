using System;
using System.Collections.Generic;

/// <summary>
/// One garden's saved state: its mushrooms and ornaments keyed by guid, level, scene and time of
/// day, and the wood box position.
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
}
