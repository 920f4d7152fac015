/*
 * Applies the vsync count and target frame rate once at Awake; mobile platforms get vSyncCount 0,
 * leaving Application.targetFrameRate in control there.
 */
using UnityEngine;

namespace Fentanor.AI.Controller
{
    [AddComponentMenu("Fentanor/Environment/ForceFPSController")]
    public class ForceFPSController : MonoBehaviour
    {
        public int  targetFrameRate                 = 60;
        public int  vsyncCount                      = 0;

        private void Awake()
        {
            if (!Application.isMobilePlatform)
                QualitySettings.vSyncCount          = vsyncCount;
            else
                QualitySettings.vSyncCount          = 0;

            Application.targetFrameRate = targetFrameRate;
        }
    }
}
