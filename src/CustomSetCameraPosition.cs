/*
 * Puts the camera at the selected car's preset transform, backed off along its forward axis by an
 * aspect-ratio distance, at start and on each CarItemComp selection.
 */
using UnityEngine;

public class CustomSetCameraPosition : MonoBehaviour
{
    public Transform Camera;
    public Transform[] ListPositions;
    public float Distance43 = 4f;
    public float Distance32 = 4f;
    public float Distance1610 = 0.5f;

    private void Start()
    {
        CarItemComp.OnCarSelected -= OnCharacterSelect;
        CarItemComp.OnCarSelected += OnCharacterSelect;
        OnCharacterSelect(CarListComp.selectedIdxCar);
    }

    private void OnDestroy()
    {
        CarItemComp.OnCarSelected -= OnCharacterSelect;
    }

    public void OnCharacterSelect(int carID)
    {
        // carID indexes ListPositions directly, so it must be within the array.
        var camPos = ListPositions[carID];
        var upDistance = Vector3.zero;
        var ratio = ((float) Screen.width / Screen.height).ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Ratio is matched as text: 1024x768 gives 1.333… (Distance43), 1920x1200 gives 1.6
        // (Distance1610), 16:9 gives 1.777… and no offset.
        if (ratio.Contains("1.3"))
            upDistance = camPos.forward * Distance43;
        if (ratio.Contains("1.5"))
            upDistance = camPos.forward * Distance32;
        if (ratio.Contains("1.6"))
            upDistance = camPos.forward * Distance1610;
        Camera.position = camPos.position - upDistance;
        Camera.rotation = camPos.rotation;
    }
}
