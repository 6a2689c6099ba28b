/*
 * Plain value type holding a spawn position and rotation as six separate floats, assigned in order
 * by its constructor.
 */
using UnityEngine;

public struct CustomNetworkStartPos
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;

    public CustomNetworkStartPos(float _posX, float _posY, float _posZ, float _rotX, float _rotY, float _rotZ)
    {
        posX = _posX;
        posY = _posY;
        posZ = _posZ;
        rotX = _rotX;
        rotY = _rotY;
        rotZ = _rotZ;
    }
}
