/*
 * Draws each entry in holes as a yellow wire shape in the scene view, using a sphere or a box
 * depending on the entry's sphere flag.
 */
using Fentanor.Collections;
using Fentanor.Type;
using System.Collections.Generic;
using UnityEngine;

namespace Fentanor.AI.Controller.Pathfinding
{
    [AddComponentMenu("Fentanor/Pathfinding/HoleNavigationController")]
    public class HoleNavigationController : MonoBehaviour
    {
        #region member
        public List<Transform3D> holes = new List<Transform3D>();
        #endregion member

        #region member function
        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            foreach (Transform3D hole in holes)
            {
                // The TRS matrix places, rotates and scales unit shapes, so a 0.5 radius sphere
                // and a unit cube both span exactly hole.size.
                Gizmos.matrix = Matrix4x4.TRS(hole.position, Quaternion.Euler(hole.angles), hole.size);
                if (hole.sphere)
                    Gizmos.DrawWireSphere(Vector3.zero, 0.5f);
                else
                    Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
            }
            
            // Resetting the matrix keeps later gizmo drawing from inheriting the last hole's
            // transform.
            Gizmos.matrix = Matrix4x4.identity;
        }
        #endregion member function
    }
}
