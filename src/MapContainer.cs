using UnityEngine;

/// <summary>
/// Collects every object tagged "Map" or "Ground" in the scene at start.
/// </summary>
public class MapContainer : ManualSingletonMono<MapContainer> {
    [HideInInspector]
    public GameObject[] mapObjects;

    void Start () {
        // Headless servers skip this, so mapObjects stays null there.
        if (OverloadSFS.isServerHeadless == false) {
            GameObject[] temp = GameObject.FindGameObjectsWithTag("Map");
            GameObject[] temp2 = GameObject.FindGameObjectsWithTag("Ground");
            // "Map" objects come first and "Ground" objects follow them in one array.
            mapObjects = new GameObject[temp.Length + temp2.Length];
            int i = 0;
            for (int j = 0; j < temp.Length; j++)
            {
                mapObjects[i] = temp[j];
                i++;
            }
            for (int j = 0; j < temp2.Length; j++)
            {
                mapObjects[i] = temp2[j];
                i++;
            }
        }
    }
}
