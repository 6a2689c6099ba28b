using UnityEngine;
using LostPolygon.SwiftShadows;

/// <summary>
/// On a car's body mesh: casts the car's swift shadow only while the body is seen by the main
/// camera. It is disabled together with the shadow when the car dies or goes stealthy, so it
/// does not turn the shadow back on.
/// </summary>
public class CheckRenderSwiftShadow : MonoBehaviour
{
    MeshRenderer bodyMesh;
    SwiftShadow swiftShadow;

    void Start()
    {
        bodyMesh = GetComponent<MeshRenderer>();
        swiftShadow = GetComponent<SwiftShadow>();
    }

    void Update()
    {
        if (swiftShadow != null && Camera.main != null)
        {
            swiftShadow.enabled = bodyMesh.IsVisibleFrom(Camera.main);
        }
    }
}
