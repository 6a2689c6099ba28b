/*
 * Callback type that receives one pathfinding NavGraph and returns nothing.
 */
using Pathfinding;

public delegate void OnGraphDelegate(NavGraph graph);
