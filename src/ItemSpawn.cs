/*
 * Pairs a BaseItem with the uint uid given to its constructor.
 */
using UnityEngine;

public class ItemSpawn
{
    public uint uid;
    public BaseItem item;

    public ItemSpawn(uint _uid, BaseItem _item)
    {
        uid = _uid;
        item = _item;
    }
}
