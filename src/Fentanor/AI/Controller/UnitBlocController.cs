/*
 * Holds the editor settings for one 8 by 8 terrain tile and turns them, once, into a UnitBloc for
 * the solver. TerrainBlocController reads the unitBloc property and instantiates this object as
 * the tile prefab. It then builds, merges and destroys the attached waypoint and navigation
 * controllers.
 */
using System.Collections.Generic;
using Fentanor.AI.Terrain;
using Fentanor.Enum;
using UI;
using UI.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Fentanor.AI.Controller {
    [AddComponentMenu("Fentanor/Terrain/UnitBlocController")]
    public class UnitBlocController : MonoBehaviour
    {

        #region member
        public string blocUnitName = "";

        /// <summary>
        /// N = x * w + y
        /// </summary>
        public List<bool> toogleState = new List<bool>(new bool[8 * 8]);

        public Direction startDirection = Direction.NONE;
        public Direction endDirection = Direction.NONE;
        public int startX = 0;
        public int startY = 0;
        public int endX = 7;
        public int endY = 7;

        public bool displayFeedback = false;

        public float scale = 1.0f;

        /// <summary>
        /// Both controllers are optional; when set, TerrainBlocController builds their graphs,
        /// chains them into the terrain graphs and destroys their objects.
        /// </summary>
        public WaypointGraphController waypointController = null;
        public NavigationZoneController navigationController = null;

        private UnitBloc _unitBloc = null;
        #endregion member

        #region member property
        public UnitBloc unitBloc {
            get {
                // The tile is built on first access and cached, so changes to the fields after
                // that have no effect.
                if(_unitBloc == null)
                {
                    _unitBloc = new UnitBloc();
                    _unitBloc.start.enterDirection = startDirection;
                    _unitBloc.end.exitDirection = endDirection;

                    _unitBloc.start.positionX = startX;
                    _unitBloc.start.positionY = startY;
                    _unitBloc.end.positionY = endY;
                    _unitBloc.end.positionX = endX;
                    // name is the GameObject's name, not blocUnitName.
                    _unitBloc.name = name;
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            // Example: start (0,0), end (7,7), with cell (2,3) toggled, index
                            // 2*8+3 = 19 is read and an atom at (2,3) is added; the start and end
                            // cells are skipped even if toggled.
                            if(!((i == startX && j == startY) || (i == endX && j == endY)) && toogleState[i * 8 + j])
                                _unitBloc.AddAtom(new BlocAtom(i, j, Direction.NONE, Direction.NONE));
                        }
                    }
                }

                return _unitBloc;
            }
        }
        #endregion member property
    }
}
