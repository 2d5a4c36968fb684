using System;

/// <summary>
/// One placed ornament, keyed by its guid in GardenData.currentOraments; the position is local to
/// the garden.
/// </summary>
[Serializable]
public class OrnamentData
{
    public string ornamentID;
    public int colorIndex;
    public float positionX;
    public float positionY;
    public bool isFlip;

    public OrnamentData(string ornamentID, int colorIndex, float positionX, float positionY)
    {
        this.ornamentID = ornamentID;
        this.colorIndex = colorIndex;
        this.positionX = positionX;
        this.positionY = positionY;
    }
}
