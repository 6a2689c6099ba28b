/*
 * Callback type that receives a pathfinding Path and returns nothing.
 */
using UnityEngine;
using Pathfinding;

public delegate void OnPathDelegate(Path p);
