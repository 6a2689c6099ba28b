using UnityEngine;

/// <summary>
/// Update CAR CHIP each player
/// </summary>
public struct CarChipPlayerPrefab
{
	/// <summary>
	/// Car chip
	/// </summary>
	public int chipID;

    /// <summary>
    /// Car chip
    /// </summary>
    public int chipLevel;
}
