/*
 * Lays a path of template blocs across a width-by-height grid, from a start atom to an end atom,
 * by randomized depth-first search with backtracking. Each search step is a TerrainBlocNode
 * holding its own occupancy matrix, the anchor cell for the next bloc, the direction the path must
 * enter with, and the candidates still untried there. A node's candidates are filtered once, one
 * is picked at random and removed, and a child is pushed with that bloc stamped into a cloned
 * matrix. A node left with no candidates is marked invalid and the search returns to its parent;
 * with no templates registered, the root has none and the search fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Type;
using Fentanor.Enum;
using Fentanor.AI.Pathfinding;
using Fentanor.Collections;


using Fentanor.AI.Terrain;

namespace Fentanor.AI.Terrain
{
	public class TerrainBloc : Tree<UnitBloc>
	{
		List<UnitBloc> _availableBloc = new List<UnitBloc>(); 
		List<UnitBloc> _templateBloc = new List<UnitBloc>(); 

		int _width = 0;
		int _height = 0;

		/// <summary>
		/// The start atom's position and enter direction seed the root; the end atom's position and
		/// exit direction define the goal.
		/// </summary>
		BlocAtom _startNode = null;
		BlocAtom _endNode = null;

		TerrainBlocNode _currentNode = null;
		TerrainBlocNode _rootNode = null; 

		public TerrainBlocNode rootNode{ get { return _rootNode; } }
		public List<UnitBloc> templateBloc{ get{ return _templateBloc; } }

		public TerrainBloc( int width, int height, BlocAtom startNode, BlocAtom endNode)
		{
			_width = width;
			_height = height;
			_startNode = startNode;
			_endNode = endNode;

		}

		/// <summary>
		/// Registers bloc plus numRotation successive rotations of it, each rotated from the
		/// previous one: numRotation 3 adds the original and three rotated copies. Returns this so
		/// calls can be chained.
		/// </summary>
		public TerrainBloc AddUnitBloc(UnitBloc bloc, int numRotation)
		{
			_templateBloc.Add(bloc);
			if(numRotation > 0)
				AddUnitBloc(bloc.Rotate(), numRotation - 1);
			return this;
		}
		/// <summary>
		/// Appends a node carrying content under the current node, or makes it the current node
		/// when there is none; _rootNode is left unchanged.
		/// </summary>
		public Tree<UnitBloc> InsertNode( UnitBloc content)
		{
			TerrainBlocNode node = new TerrainBlocNode();
			node.content = content;
			node.availableBloc = _availableBloc;

			if(_currentNode != null)
				_currentNode.AddChild(node);
			else
				_currentNode = node;
			return this;
		}

		
		public void ClearUnitBloc()
		{
			_templateBloc.Clear();
		}

		/// <summary>
		/// Returns true when a placed bloc ends on the goal cell with the goal's exit direction.
		/// Returns false when the root runs out of candidates, because backtracking then moves to
		/// its null parent, or on timeout. Each call builds a fresh tree in _rootNode.
		/// </summary>
		public bool GenerateSolution()
		{
			float tstart = Time.realtimeSinceStartup;
			bool solutionFound = false;

			_rootNode = new TerrainBlocNode();
			_currentNode = _rootNode;
			_currentNode.matrix = new FlatMatrix<byte>(_width, _height);
			_currentNode.availableBloc = _templateBloc;
			_currentNode.currentX = _startNode.positionX;
			_currentNode.currentY = _startNode.positionY;


			// The root places no bloc, so its anchor for the first bloc is the start atom itself.
			_currentNode.endX = _startNode.positionX;
			_currentNode.endY = _startNode.positionY;
			_currentNode.enterDirection = _startNode.enterDirection;

			while(_currentNode != null && !solutionFound)
			{
				float totalTime = Time.realtimeSinceStartup - tstart;
				// After 1.5 seconds of real time it gives up and reports failure, leaving a partial
				// path.
				if(totalTime > (1.5f))
				{
					return false;
				}

				// Candidates are filtered only on a node's first visit; after backtracking to it,
				// the flag skips straight to picking among what remains.
				if(!_currentNode._availableBlocSorted)
				{
					_currentNode._availableBlocSorted = true;
					bool result = false;

					// If the A* search finds no route from this anchor to the goal on the current
					// matrix, the node is a dead end and all its candidates are dropped.
					FlatAStar<byte>.PathExist(
						new Point(_currentNode.endX, _currentNode.endY),
						new Point(_endNode.positionX, _endNode.positionY),
						_currentNode.matrix, false, ref result);

					if(!result)
					{
						_currentNode.availableBloc.Clear();
					}

					int numAvailableBloc = _currentNode.availableBloc.Count;

					for( int j = 0 ; j < numAvailableBloc ; j++)
					{
						UnitBloc newBloc = _currentNode.availableBloc[j];

						bool valid = true;

						// Offset of the cell just beyond the bloc's exit; y grows for UP and
						// shrinks for DOWN.
						int ox = 0;
						int oy = 0;
						
						if( newBloc.end.exitDirection == Direction.DOWN) oy = -1;
						if( newBloc.end.exitDirection == Direction.UP) oy = 1;
						if( newBloc.end.exitDirection == Direction.LEFT) ox = -1;
						if( newBloc.end.exitDirection == Direction.RIGHT) ox = 1;
						
						// A bloc that lands exactly on the goal with the right exit and entry
						// becomes the sole candidate, and j is pushed past the end to leave the
						// loop.
						if(		_currentNode.endX + newBloc.end.positionX == _endNode.positionX 
						   &&  	_currentNode.endY + newBloc.end.positionY == _endNode.positionY 
						   && 	newBloc.end.exitDirection == _endNode.exitDirection
						   &&	newBloc.start.enterDirection == _currentNode.enterDirection )
						{
							_currentNode.availableBloc.Clear();
							_currentNode.availableBloc.Add(newBloc);
							j = numAvailableBloc + 1;
						}
						else
						{
							// Otherwise a bloc is kept only if it matches the required entry
							// direction, the cell beyond its exit lies inside the grid, and its
							// start, end and mid cells are free in the matrix; any mid cell
							// outside the grid rejects it.
							if(		newBloc.start.enterDirection == _currentNode.enterDirection 
							   &&  	_currentNode.endX + newBloc.end.positionX + ox >= 0
							   &&  	_currentNode.endX + newBloc.end.positionX + ox < _width
							   &&	_currentNode.endY + newBloc.end.positionY + oy < _height
							   &&  	_currentNode.endY + newBloc.end.positionY + oy >= 0 )
							{
								bool unValid = false;
								if(		_currentNode.matrix.Get(_currentNode.endX + newBloc.start.positionX, 
							   							  		_currentNode.endY + newBloc.start.positionY,
							                              		7) != 0x00 )
								{
									unValid = true;
								}
								else if(		_currentNode.matrix.Get(_currentNode.endX + newBloc.end.positionX, 
							   							  		_currentNode.endY + newBloc.end.positionY,
							                              		7) != 0x00 )
								{
									unValid = true;
								}
								foreach(BlocAtom a in newBloc.midAtoms)
								{
									if(	_currentNode.endX + a.positionX < 0 
									   || _currentNode.endX + a.positionX >= _width 
									   ||  _currentNode.endY + a.positionY < 0
								       || _currentNode.endY + a.positionY >= _height )
									{
										unValid = true;
										break;
									}
									else
									{
										if(	 _currentNode.matrix.Get(_currentNode.endX + a.positionX, 
											  _currentNode.endY + a.positionY,7) != 0x00 )
										{
											unValid = true;
											break;
										}
									}
								}
								valid = !unValid;
								
							}
							else
								valid = false;

							if(!valid)
							{
								// Removing at j shifts the later blocs down, so j and the count
								// are decremented to examine the next bloc at the same index.
								_currentNode.availableBloc.RemoveAt(j);
								j--;
								numAvailableBloc--;
							}
						} 

					} // loop usable
				}// Unexplored node

				// Dead end: the search backtracks, and the parent keeps its remaining candidates
				// minus the one that led here.
				if(_currentNode.availableBloc.Count == 0)
				{
					_currentNode.isValid = false;
					_currentNode = _currentNode.parent as TerrainBlocNode;
					//No solution
				}
				else
				{
					int index = UnityEngine.Random.Range(0, _currentNode.availableBloc.Count);
					UnitBloc selectedBloc = _currentNode.availableBloc[index];
					// Removed from this node's list so backtracking never retries the same bloc
					// here.
					_currentNode.availableBloc.RemoveAt(index);

					TerrainBlocNode tmpNode = new TerrainBlocNode();
					// The child starts with a fresh copy of every template and its own matrix
					// clone, so stamping it leaves the parent's matrix intact for later tries.
					tmpNode.availableBloc = _templateBloc;
					tmpNode.matrix = _currentNode.matrix.Clone();
					tmpNode.content = selectedBloc;
					tmpNode.enterDirection = selectedBloc.end.exitDirection;
					tmpNode.parent = _currentNode;
					tmpNode._depth = _currentNode._depth + 1;
					
					// Marks the bloc's cells as occupied plus a one-cell margin: the two
					// neighbours across the entry and exit directions, and all four neighbours of
					// each mid atom, clipped to the grid. Later blocs need free cells, so they
					// cannot touch this one sideways.
					tmpNode.matrix.Set(_currentNode.endX + selectedBloc.start.positionX, _currentNode.endY + selectedBloc.start.positionY, 1);

					tmpNode.matrix.Set(_currentNode.endX + selectedBloc.end.positionX, _currentNode.endY + selectedBloc.end.positionY, 1);

					switch(selectedBloc.start.enterDirection)
					{
					case Direction.RIGHT:
					case Direction.LEFT:

						if(_currentNode.endY + selectedBloc.start.positionY > 0)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.start.positionX, _currentNode.endY + selectedBloc.start.positionY - 1, 1);
						if(_currentNode.endY + selectedBloc.start.positionY < _height - 1)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.start.positionX, _currentNode.endY + selectedBloc.start.positionY + 1, 1);
						break;

					case Direction.DOWN:
					case Direction.UP:

						if(_currentNode.endX + selectedBloc.start.positionX > 0)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.start.positionX - 1, _currentNode.endY + selectedBloc.start.positionY, 1);
						if(_currentNode.endX + selectedBloc.start.positionX < _width -1)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.start.positionX + 1, _currentNode.endY + selectedBloc.start.positionY, 1);
						break;

					}

					switch(selectedBloc.end.exitDirection)
					{
					case Direction.RIGHT:
					case Direction.LEFT:
						if(_currentNode.endY + selectedBloc.end.positionY > 0)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.end.positionX, _currentNode.endY + selectedBloc.end.positionY - 1, 1);
						if(_currentNode.endY + selectedBloc.end.positionY < _height - 1)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.end.positionX, _currentNode.endY + selectedBloc.end.positionY + 1, 1);
						break;

					case Direction.DOWN:
					case Direction.UP:

						if(_currentNode.endX + selectedBloc.end.positionX > 0)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.end.positionX - 1, _currentNode.endY + selectedBloc.end.positionY, 1);
						if(_currentNode.endX + selectedBloc.end.positionX < _width - 1)
							tmpNode.matrix.Set(_currentNode.endX + selectedBloc.end.positionX + 1, _currentNode.endY + selectedBloc.end.positionY, 1);
						break;
						
					}

					foreach(BlocAtom a in selectedBloc.midAtoms)
					{
						if(	_currentNode.endX + a.positionX >= 0 && 
						   _currentNode.endX + a.positionX < _width && 
						   _currentNode.endY + a.positionY >= 0 &&
						   _currentNode.endY + a.positionY < _height )
						{
							tmpNode.matrix.Set(_currentNode.endX + a.positionX, _currentNode.endY + a.positionY, 1);

							if(_currentNode.endX + a.positionX > 0)
								tmpNode.matrix.Set(_currentNode.endX + a.positionX - 1, _currentNode.endY + a.positionY, 1);
							if(_currentNode.endX + a.positionX < _width - 1)
								tmpNode.matrix.Set(_currentNode.endX + a.positionX + 1, _currentNode.endY + a.positionY, 1);
							
							if(_currentNode.endY + a.positionY > 0)
								tmpNode.matrix.Set(_currentNode.endX + a.positionX, _currentNode.endY + a.positionY - 1, 1);
							if(_currentNode.endY + a.positionY < _height - 1)
								tmpNode.matrix.Set(_currentNode.endX + a.positionX, _currentNode.endY + a.positionY + 1, 1);
						}
					}

					// Example: anchor (3,4) and a bloc whose end sits at offset (2,0) exiting
					// RIGHT give ox 1, so the child's anchor is (6,4), the cell right after the
					// exit.
					int ox = 0;
					int oy = 0;
					
					if(tmpNode.content != null)
					{
						if( tmpNode.enterDirection == Direction.DOWN) oy = -1;
						if( tmpNode.enterDirection == Direction.UP) oy = 1;
						if( tmpNode.enterDirection == Direction.LEFT) ox = -1;
						if( tmpNode.enterDirection == Direction.RIGHT) ox = 1;
					}
					
					_currentNode.AddChild(tmpNode);
					tmpNode.currentX = _currentNode.endX;
					tmpNode.currentY = _currentNode.endY;
					tmpNode.endX = _currentNode.endX + selectedBloc.end.positionX + ox;
					tmpNode.endY = _currentNode.endY + selectedBloc.end.positionY + oy;
					
					_currentNode = tmpNode;
					
					// Undoing the offset gives the bloc's end cell; the search succeeds when that
					// is the goal cell and the bloc exits the way the goal requires. With anchor
					// (6,4) and ox 1, the cell checked is (5,4).
					if(_currentNode.content != null)
					{
						ox = 0;
						oy = 0;
						
						if( _currentNode.enterDirection == Direction.DOWN) oy = -1;
						if( _currentNode.enterDirection == Direction.UP) oy = 1;
						if( _currentNode.enterDirection == Direction.LEFT) ox = -1;
						if( _currentNode.enterDirection == Direction.RIGHT) ox = 1;
						
						if(_currentNode.endX - ox == _endNode.positionX && 
						   _currentNode.endY - oy == _endNode.positionY && 
						   _currentNode.content.end.exitDirection == _endNode.exitDirection)
						{
							solutionFound = true;
						}
					}
				}
			} // End while

			return solutionFound;
		}
	}
}
