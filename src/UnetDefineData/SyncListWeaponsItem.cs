namespace UnetDefineData
{
    /// <summary>
    /// One weapon item slot of a player, synced in PlayerControllerNetwork.syncWeaponsItem. A
    /// struct: to change an item, copy it out of the list, edit it and write it back.
    /// </summary>
    public struct SyncListWeaponsItem
    {
        public int idxWeapon;
        public string weaponName;
        public int amount;
    }
}
