/*
 * Four gizmo shapes: wire or solid spheres and cubes.
 */
using UnityEngine;

namespace ExitGames.Client.GUI
{
	public enum GizmoType { WireSphere, Sphere, WireCube, Cube }
}
