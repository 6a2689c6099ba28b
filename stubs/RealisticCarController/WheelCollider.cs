// Stand-in for UnityEngine.WheelCollider (the engine core has none): no physics, so nothing falls and a car stays where
// it is put; its wheels count as on the ground unless a test sets otherwise.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        public bool isGrounded { get; set; } = true;
    }
}
