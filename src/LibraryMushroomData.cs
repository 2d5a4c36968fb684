using System;

/// <summary>
/// Collection (library) entry of one mushroom kind, keyed by its objectID: how many are held,
/// whether it is unlocked (isNew until its card is seen), the sell lock, its card position and its
/// content group.
/// </summary>
[Serializable]
public class LibraryMushroomData
{
    public int nums;
    public bool isUnLocked;
    public bool isNew;
    public bool sellLock;
    public int listIndex;
    public DLCGroup dlcGroup;

    public LibraryMushroomData(int nums, bool isUnLocked, int listIndex, DLCGroup dlcGroup)
    {
        this.nums = nums;
        this.isUnLocked = isUnLocked;
        this.listIndex = listIndex;
        this.dlcGroup = dlcGroup;
    }
}
