/*
 * Carries a walkable flag for pathfinding, and in the editor and play mode it gathers the world
 * bounds of all renderers below this object.
 */
using UnityEngine;


namespace Fentanor.AI.Controller.Pathfinding {
    [AddComponentMenu("Fentanor/Pathfinding/StaticNavigationController")]
    [ExecuteInEditMode]
    public class StaticNavigationController : MonoBehaviour
    {
        public bool walkable = true;

        void OnDrawGizmos()
        {

            // A default Bounds is a zero-size box at the origin, and min/max only widen it, so the
            // result always contains the world origin.
            Bounds bounds = new Bounds();
            Renderer renderer;
            Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderer = renderers[i];
                // Each renderer's box is merged one axis at a time, keeping the smallest min and
                // the largest max seen.
                bounds.min = new Vector3(Mathf.Min(bounds.min.x, renderer.bounds.min.x), Mathf.Min(bounds.min.y, renderer.bounds.min.y), Mathf.Min(bounds.min.z, renderer.bounds.min.z));
                bounds.max = new Vector3(Mathf.Max(bounds.max.x, renderer.bounds.max.x), Mathf.Max(bounds.max.y, renderer.bounds.max.y), Mathf.Max(bounds.max.z, renderer.bounds.max.z));
            }

        }
    }
}
