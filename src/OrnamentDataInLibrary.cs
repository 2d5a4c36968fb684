using System;

/// <summary>
/// Shop state of one ornament kind, keyed by its objectID: bought once (later ones cost the base
/// price) and whether one waits in storage to be placed.
/// </summary>
[Serializable]
public class OrnamentDataInLibrary
{
    public bool isBought;
    public bool hasStorage;

    public OrnamentDataInLibrary(bool isBought)
    {
        this.isBought = isBought;
    }
}
