/*
 * Contract that receives the GameObject behind an elemental hit.
 */
using UnityEngine;

public interface IDamageableByElemental
{
    void OnHitByElemental(GameObject go);
}
