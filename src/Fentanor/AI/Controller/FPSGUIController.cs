/*
 * Every updateInterval seconds, writes the mean of per-frame rates into the Text component on the
 * same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fentanor.AI.Controller
{
    [AddComponentMenu("Fentanor/Environment/FPSGUIController")]
    public class FPSGUIController : MonoBehaviour
    {
        // Update interval in seconds
        public float updateInterval                 = 0.5f;

        // Cached Text reference on the object
        private Text        _text                   = null;

        // Used to accumulate fps
        private float       accum                   = 0;
        /// <summary>
        /// This counts down from updateInterval; a refresh happens when it drops below zero.
        /// </summary>
        private float       timeLeft                = 0;
        private int         frames                  = 0;

        void Start()
        {
            timeLeft                                = updateInterval;            
            // A Text component is expected on this GameObject; Update writes to it without a null
            // check.
            _text                                   = gameObject.GetComponent<Text>();
        }

        // Update is called once per frame
        void Update()
        {
            timeLeft                                -= Time.deltaTime;
            // Each frame adds an instantaneous rate scaled by timeScale; deltaTime 0.02 at
            // timeScale 1 adds 50.
            accum                                   += Time.timeScale / Time.deltaTime;
            ++frames;

            if (timeLeft < 0.0f)
            {
                // The average is taken over the window; for example, 25 frames summing to 1500
                // shows "60.00 FPS".
                float fps                           = accum / frames;
                _text.text                          = string.Format("{0:F2} FPS", fps);
            
                timeLeft                            = updateInterval;
                accum                               = 0.0f;
                frames                              = 0;
            }
        }
    }
}
