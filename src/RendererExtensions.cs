using UnityEngine;

/// <summary>
/// Visibility of a renderer from a camera.
/// </summary>
public static class RendererExtensions
{
    /// <summary>
    /// True when the renderer is enabled and its object is in front of the camera and inside its
    /// view.
    /// </summary>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        if (!renderer.enabled || !renderer.gameObject.activeInHierarchy)
        {
            return false;
        }
        Vector3 point = camera.WorldToViewportPoint(renderer.transform.position);
        return point.z > 0 && point.x >= 0 && point.x <= 1 && point.y >= 0 && point.y <= 1;
    }
}
