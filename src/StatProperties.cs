/// <summary>
/// Base car stats. maxHP is a short, so the limit is 32767. maxSpeed is a ushort.
/// </summary>
public struct StatProperties
{
    public int id;
    public short maxHP;
    /// <summary>
    /// The speed unit is km/h, not Unity units per second.
    /// </summary>
    public ushort maxSpeed; // Km/h
    public float maxSteerAngle; // maximal angle (in degrees) the wheels can turn when the car doesn't move.
    public float maxSteerAngleAtHighestSpeed; // maximal angle (in degrees) the wheels can turn when the car is at a speed of highestSpeedAtMaxSteerAngle.
    public float steerAngleAtHighestSpeed; // angle (in degrees) the wheel has turn when the car is at a speed of highestSpeedAtMaxSteerAngle.
    public float accelerometerSteerAngle; // maximal angle (in degrees) when using the accelerometer to steer 
    /// <summary>
    /// The force values have no unit stated.
    /// </summary>
    public float engineTorque;
    public float antiRollForce;
    public float jumpForce;
}
