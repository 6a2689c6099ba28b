/*
 * Pairs a UNET synced bool list with a synced int list.
 */
using UnityEngine;
using UnityEngine.Networking;


public struct SyncTrapData
{
    public SyncListBool active;

    public SyncListInt direction;
}
