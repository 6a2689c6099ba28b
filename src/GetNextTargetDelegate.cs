/*
 * Callback type that takes a pathfinding Path and a current position and returns an array of
 * points.
 */
using UnityEngine;
using Pathfinding;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
