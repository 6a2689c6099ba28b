// Stand-in for the alpha-checking raycaster asset that src/AlphaCheck.cs adds to a canvas: a GraphicRaycaster that keeps
// its SelectiveMode setting. No pointer exists, so it never casts.
public class AlphaRaycaster : UnityEngine.UI.GraphicRaycaster
{
    public bool SelectiveMode { get; set; }
}
