/*
 * Sets Gizmos.color and then draws a cube, sphere, wire cube or wire sphere of the given size at a
 * point.
 */
using UnityEngine;

namespace ExitGames.Client.GUI
{
    public class GizmoTypeDrawer
    {
        public static void Draw( Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;
            // A type not handled below draws nothing, but Gizmos.color has already been changed.
            switch (type)
            {
                case GizmoType.Cube: Gizmos.DrawCube(center, Vector3.one * size); break;
                // Spheres take a radius, so halving size matches the cube's edge: size 2 gives
                // radius 1.
                case GizmoType.Sphere: Gizmos.DrawSphere(center, size * 0.5f); break;
                case GizmoType.WireCube: Gizmos.DrawWireCube(center, Vector3.one * size); break;
                case GizmoType.WireSphere: Gizmos.DrawWireSphere(center, size * 0.5f); break;
            }
        }
    }
}
