/*
 * Callback type that receives one pathfinding GraphNode and returns nothing.
 */
using Pathfinding;

public delegate void NodeDelegate(GraphNode node);
