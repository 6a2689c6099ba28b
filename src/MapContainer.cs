/*
 * Collects every object tagged "Map" and then every object tagged "Ground" into one array on
 * start. A headless server skips the search, so mapObjects stays unassigned there.
 */
using UnityEngine;

public class MapContainer : ManualSingletonMono<MapContainer> {
    [HideInInspector]
    public GameObject[] mapObjects;

    void Start () {
        if (OverloadSFS.isServerHeadless == false) {
            GameObject[] maps = GameObject.FindGameObjectsWithTag("Map");
            GameObject[] grounds = GameObject.FindGameObjectsWithTag("Ground");
            // Maps fill the array first and grounds follow, because i keeps counting past
            // maps.Length.
            mapObjects = new GameObject[maps.Length + grounds.Length];
            int i = 0;
            for (int j = 0; j < maps.Length; j++)
            {
                mapObjects[i] = maps[j];
                i++;
            }
            for (int j = 0; j < grounds.Length; j++)
            {
                mapObjects[i] = grounds[j];
                i++;
            }
        }
    }
}
