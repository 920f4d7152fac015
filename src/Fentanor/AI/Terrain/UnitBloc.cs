/*
 * Describes a path piece as a start atom, an end atom and a list of middle atoms, each placed by a
 * cell offset from the piece's anchor. Rotate builds a quarter-turned copy as a new piece that
 * keeps the source's originalId. IsValid and ToString both size a grid from the bounding box of
 * the origin, the end and the middle atoms, then shift each atom into it by subtracting the
 * minimum corner. One checks that grid for overlaps and gaps; the other prints it as text.
 */
using System.Collections.Generic;
using Fentanor.Enum;

namespace Fentanor.AI.Terrain
{
	public class UnitBloc
	{
		/// <summary>
		/// Shared by all instances. Each construction takes the next value, including every one
		/// made inside Rotate, so each object gets its own id.
		/// </summary>
		static int _ids = 0;

		int _id = _ids++;
		/// <summary>
		/// Holds the piece's own id unless Rotate overwrites it with the source's originalId.
		/// </summary>
		int _originalId = 0;

		BlocAtom _start = new BlocAtom();
		List<BlocAtom> _midAtoms = new List<BlocAtom>();
		BlocAtom _end = new BlocAtom();

		string _name = "";

		/// <summary>
		/// Grows by 90 on each Rotate call and never wraps, so four calls give 360.
		/// </summary>
		int _rotation = 0;

		public BlocAtom start{ get{ return _start;} }
		public BlocAtom end{ get{ return _end;} }

		public List<BlocAtom> midAtoms{ get{ return _midAtoms;} }

		public int id{get{ return _id; }}
		public int originalId{get{ return _originalId; }}
		public string name{get{ return _name; } set{ _name = value; } }
		public int rotation{ get{return _rotation;} }
		
		public UnitBloc()
		{
			_originalId = _id;
		}

		/// <summary>
		/// Returns the piece itself so calls can be chained. Atoms are appended in order with no
		/// overlap check; IsValid does that check.
		/// </summary>
		public UnitBloc AddAtom(BlocAtom newAtom)
		{
			_midAtoms.Add(newAtom);
			return this;
		}

		/// <summary>
		/// Rotates a quarter turn: (x,y) becomes (y,-x), e.g. (2,1) gives (1,-2). Directions
		/// advance by one modulo 4. Middle atoms keep no directions.
		/// </summary>
		public UnitBloc Rotate()
		{
			UnitBloc result = new UnitBloc();

			// Every rotation keeps the source's originalId, so all orientations can be traced to
			// one template.
			result._originalId = _originalId;
			
			//Start node rotation
			result.start.positionX = _start.positionY;
			result.start.positionY = -1 * _start.positionX;
			result.start.enterDirection = (Direction)(((int)_start.enterDirection + 1)%4);
			
			//End node rotation
			result.end.positionX = _end.positionY;
			result.end.positionY = -1 * _end.positionX;
			result.end.exitDirection = (Direction)(((int)_end.exitDirection + 1)%4);
			
			// Each rotation appends the suffix again, so three rotations of "L" give "L_r__r__r_".
			result.name = name + "_r_";
			result._rotation = _rotation + 90;
			//Mid nodes rotation
			foreach(BlocAtom atom in _midAtoms)
			{
				BlocAtom tmpAtom = new BlocAtom();
				tmpAtom.positionX = atom.positionY;
				tmpAtom.positionY = -1 * atom.positionX;
				result.AddAtom(tmpAtom);
			}
			return result;
		}

		/// <summary>
		/// Checks that no two atoms share a cell and that every cell of the bounding box has an
		/// occupied orthogonal neighbour. The box always includes the origin, since the bounds
		/// start at 0.
		/// </summary>
		public bool IsValid()
		{
			List<List<bool>> matrix = new List<List<bool>>();
			int currentMinX = 0;
			int currentMaxX = 0;
			int currentMinY = 0;
			int currentMaxY = 0;

			//Search node dimensions
			currentMaxX = (_end.positionX > currentMaxX) ? _end.positionX : currentMaxX;
			currentMinX = (_end.positionX < currentMinX) ? _end.positionX : currentMinX;
			currentMaxY = (_end.positionY > currentMaxY) ? _end.positionY : currentMaxY;
			currentMinY = (_end.positionY < currentMinY) ? _end.positionY : currentMinY;
			
			foreach(BlocAtom atom in _midAtoms)
			{
				currentMaxX = (atom.positionX > currentMaxX) ? atom.positionX : currentMaxX;
				currentMinX = (atom.positionX < currentMinX) ? atom.positionX : currentMinX;
				currentMaxY = (atom.positionY > currentMaxY) ? atom.positionY : currentMaxY;
				currentMinY = (atom.positionY < currentMinY) ? atom.positionY : currentMinY;

			}

			// These are spans, so the grid is one cell larger on each axis. For example, end (2,0)
			// with a middle atom at (1,0) spans x 0..2 and y 0..0, giving 3 columns of 1 cell.
			int width = currentMaxX - currentMinX;
			int height = currentMaxY - currentMinY;

			//Matrix initialization
			for( int j = 0 ; j < width+1; j++)
			{
				matrix.Add(new List<bool>());
				for( int i = 0 ; i < height+1; i++)
					matrix[j].Add(false);
			}

			// The start is marked without widening the bounds, so its position must lie inside the
			// box of origin, end and middle atoms for this index to be in range.
			matrix[_start.positionX - currentMinX][_start.positionY - currentMinY] = true;

			// An atom placed on a cell already taken fails at once. That covers the end on the
			// start, or a middle atom on any earlier atom.
			if(matrix[_end.positionX - currentMinX][_end.positionY - currentMinY])
				return false;
			else
				matrix[_end.positionX - currentMinX][_end.positionY - currentMinY] = true;

			foreach(BlocAtom atom in _midAtoms)
			{
				if(matrix[atom.positionX - currentMinX][atom.positionY - currentMinY])
					return false;
				else
					matrix[atom.positionX - currentMinX][atom.positionY - currentMinY] = true;
			}

			// Every cell in the box, empty or not, needs an occupied orthogonal neighbour. For
			// example, start (0,0) and end (2,0) with no middle atom fails at (0,0), because its
			// only neighbour (1,0) is empty. matrix[0].Count serves as the row count because every
			// column has the same length.
			for( int j = 0 ; j < matrix.Count; j++)
				for( int i = 0 ; i < matrix[0].Count; i++)
				{
					bool ret = false;
					if(j < matrix.Count-1) ret |= matrix[j + 1][i]; else ret |= false;
					if(j > 0) ret |= matrix[j - 1][i]; else ret |= false;
					if(i < matrix[0].Count - 1) ret |= matrix[j][i + 1]; else ret |= false;
					if(i > 0) ret |= matrix[j][i - 1]; else ret |= false;

					if(!ret)
						return ret;
				}
			return true;
		}

		/// <summary>
		/// Prints rows from the top y down. 9 marks middle atoms; the start and end cells show
		/// their direction codes.
		/// </summary>
		public override string ToString ()
		{
			List<List<int>> matrix = new List<List<int>>();
			int currentMinX = 0;
			int currentMaxX = 0;
			int currentMinY = 0;
			int currentMaxY = 0;
			
			//Search node dimensions
			currentMaxX = (_end.positionX > currentMaxX) ? _end.positionX : currentMaxX;
			currentMinX = (_end.positionX < currentMinX) ? _end.positionX : currentMinX;
			currentMaxY = (_end.positionY > currentMaxY) ? _end.positionY : currentMaxY;
			currentMinY = (_end.positionY < currentMinY) ? _end.positionY : currentMinY;
			
			foreach(BlocAtom atom in _midAtoms)
			{
				currentMaxX = (atom.positionX > currentMaxX) ? atom.positionX : currentMaxX;
				currentMinX = (atom.positionX < currentMinX) ? atom.positionX : currentMinX;
				currentMaxY = (atom.positionY > currentMaxY) ? atom.positionY : currentMaxY;
				currentMinY = (atom.positionY < currentMinY) ? atom.positionY : currentMinY;

			}

			int width = currentMaxX - currentMinX;
			int height = currentMaxY - currentMinY;

			//Matrix initialization
			for( int j = 0 ; j < width+1; j++)
			{
				matrix.Add(new List<int>());
				for( int i = 0 ; i < height+1; i++)
					matrix[j].Add(-1);
			}

			// The end is written after the start, and middle atoms are written last with 9, so on
			// a shared cell the later value wins.
			matrix[_start.positionX - currentMinX][_start.positionY - currentMinY] = (int)_start.enterDirection;
			matrix[_end.positionX - currentMinX][_end.positionY - currentMinY] = (int)_end.exitDirection;
			
			foreach(BlocAtom atom in _midAtoms)
			{
				matrix[atom.positionX - currentMinX][atom.positionY - currentMinY] = 9;
			}

			string s = "UnitBloc " + name + "\n";
			// Rows run y from high to low and columns run x from low to high, which is why x is
			// the first index in matrix[j][i].
			for( int i = matrix[0].Count-1 ; i >= 0 ; i--)
			{
				for( int j = 0 ; j < matrix.Count; j++)
				{
					// Each cell prints its symbol, then a start, end or plain separator. Middle
					// atoms print "X " with an extra space, so their cells come out one character
					// wider.
					if(matrix[j][i] == 9)
						s += "X ";
					else if (matrix[j][i] == 2)
						s += "<";
					else if (matrix[j][i] == 0)
						s += ">";
					else if (matrix[j][i] == 3)
						s += "n";
					else if (matrix[j][i] == 1)
						s += "u";
					else
						s += "-";

					if( j == _start.positionX - currentMinX && i == _start.positionY - currentMinY)
						s += "S--";
					else if (j == _end.positionX - currentMinX && i == _end.positionY - currentMinY)
						s += "E--";
					else
						s += " --";
				}
				// Each row ends with "\r\n", while the header line ends with "\n".
				s += "\r\n";
				}
			return s;
		}
	}
}
