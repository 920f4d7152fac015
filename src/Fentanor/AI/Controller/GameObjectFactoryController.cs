/*
 * Spawns up to numItem copies of a prefab as children of this object. With creationAtStart, all of
 * them are made in Start. Otherwise Update adds them in batches only while the measured frame rate
 * meets targetFPS, pausing skipFrame frames between batches. Positions are randomised in a square
 * around this object and snapped to the first terrain found.
 */
using Fentanor.Type;

namespace Fentanor.AI.Controller
{
    using UnityEngine;

    [AddComponentMenu("Fentanor/Environment/GameObjectFactoryController")]
    public class GameObjectFactoryController : MonoBehaviour
    {
        public GameObject       factoryItem         = null;
        public int              numItem             = 0;
        public bool             creationAtStart     = true;

        // FPS Managment
        public int              targetFPS           = 60;
        public int              numItemPerFrame     = 1;
        public int              skipFrame           = 0;

        // Position
        public bool             randomPosition      = true;
        public float            randomSize          = 20.0f;
        public Vector3          randomOffset        = Vector3.zero;

        private Terrain         _terrain            = null;

        /// <summary>
        /// This counts items from both Start and Update and caps creation at numItem, so after a
        /// full Start batch, Update spawns nothing.
        /// </summary>
        public int              _numcreatedItem     = 0;
        private float           _updateInterval     = 0.5f;
        private float           _accum              = 0.0f;
        private int             _frames             = 0;
        private float           _timeLeft           = 0.0f;
        /// <summary>
        /// This is the live countdown, reloaded from skipFrame after each batch.
        /// </summary>
        private float           _skipFrame          = 0.0f;
        /// <summary>
        /// _timeLeft starts at zero, so the first Update already replaces this value with a
        /// one-frame measurement.
        /// </summary>
        private float           _fps                = 30.0f;

        public void Start()
        {
            // The first terrain found is used; with none, spawned objects keep the height from
            // position and offset.
            _terrain            = FindObjectOfType<Terrain>();                          // Link the terrain

            if (creationAtStart == true)
            {
                for (int count  = 0; count < numItem; count++)                         // Pre-Instantiate model
                {
                    CreateObject();
                    _numcreatedItem++;
                }
            }
        }

        public void Update()
        {
            _timeLeft           -= Time.deltaTime;                                      // FPS calculation
            // Unlike FPSGUIController, this rate is not scaled by Time.timeScale.
            _accum              += 1 / Time.deltaTime;
            _frames             += 1;

            if (_timeLeft       < 0)
            {
                _fps            = _accum / _frames;

                _timeLeft       = _updateInterval;
                _accum          = 0.0f;
                _frames         = 0;
            }

            if (_fps            >= targetFPS)                                           // If the fps is garateed
            {
                if (_skipFrame  > 0)                                                    // Don't cumulate the spawn at the last frame, wait _skipFrame before restoring spawn
                    _skipFrame--;
                else
                {
                    // For example, numItemPerFrame 2 and skipFrame 3 create two items, then wait
                    // three qualifying frames, then create two more.
                    for (int count  = 0; count < numItemPerFrame && _numcreatedItem < numItem; count++)     // If not only create one by one the baby model
                    {
                        CreateObject();
                        _numcreatedItem++;
                    }

                    _skipFrame      = skipFrame;
                }
            }
        }

        private void CreateObject()
        {
            GameObject              goToCreate = Instantiate(factoryItem);

            if (randomPosition)
                goToCreate.transform.position   = gameObject.transform.position + new Vector3(Random.Range(-randomSize, randomSize), 0, Random.Range(-randomSize, randomSize)) + randomOffset;
            else
                goToCreate.transform.position   = gameObject.transform.position;
            // Assigning parent keeps the world position already set.
            goToCreate.transform.parent = gameObject.transform;

            if (_terrain != null)
            {
                float terrainHeight             = TerrainUtils.GetHeight(_terrain, goToCreate.transform.position.x, goToCreate.transform.position.z, true);
                goToCreate.transform.position   = new Vector3(goToCreate.transform.position.x, terrainHeight, goToCreate.transform.position.z);
            }
        }
    }
}
