// Stand-in for LostPolygon's SwiftShadow component (a blob shadow renderer): only its enabled state, kept by Behaviour.
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour { }
}
