// Stand-in for Thinksquirrel's CameraShake component: a camera effect, so Shake does nothing (no rendering).
using UnityEngine;

namespace Thinksquirrel.Utilities
{
    public class CameraShake : MonoBehaviour
    {
        public void Shake() { }
    }
}
