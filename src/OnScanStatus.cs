/*
 * Callback type that receives a pathfinding Progress value and returns nothing.
 */
using Pathfinding;

public delegate void OnScanStatus(Progress progress);
