/*
 * Per-step state of the terrain search: the anchor cell for the next bloc (endX, endY), where this
 * node's own bloc was placed (currentX, currentY), the required entry direction, an occupancy
 * matrix and the untried candidate blocs.
 */
using UnityEngine;
using System.Collections.Generic;
using Fentanor.Collections;
using Fentanor.Enum;
using Fentanor.Type;

namespace Fentanor.AI.Terrain
{
	public class TerrainBlocNode : TreeNode<UnitBloc>
	{
		List<UnitBloc> _availableBloc = null;
		int _currentX = 0;
		int _currentY = 0;

		int _endX = 0;
		int _endY = 0;

		FlatMatrix<byte> _matrix = null;
		Direction _enterDirection = Direction.NONE;
		bool _isValid = true;

		public int _depth = 0;


		public Direction enterDirection{ get{return _enterDirection;} set{_enterDirection = value;} }
		public bool isValid{ get{ return _isValid;} set { _isValid = value; } }
		public FlatMatrix<byte> matrix{  get{return _matrix;} set{_matrix = value;}  }
		public int endX{  get{return _endX;} set{_endX = value;}  }
		public int endY{  get{return _endY;} set{_endY = value;}  }
		public int currentX{  get{return _currentX;} set{_currentX = value;}  }
		public int currentY{  get{return _currentY;} set{_currentY = value;}  }
		/// <summary>
		/// The setter stores a copy of the given list, so pruning candidates never changes the
		/// templates or another node's list.
		/// </summary>
		public List<UnitBloc> availableBloc{  get{return _availableBloc;} set{_availableBloc = new List<UnitBloc>(value);}  }

		/// <summary>
		/// Set once this node's candidates have been filtered.
		/// </summary>
		public bool _availableBlocSorted = false;
	}
}
