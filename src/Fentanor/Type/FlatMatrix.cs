using System.Collections.Generic;

namespace Fentanor.Type
{
  /// <summary>
  /// A width by height grid stored row after row: cell (x, y) is at x + y * width.
  /// </summary>
  public class FlatMatrix<T>
  {
    private int _width = 0;
    private int _height = 0;
    private T[] _cells = null;

    public int width { get { return _width; } }
    public int height { get { return _height; } }

    /// <summary>
    /// Every cell holds the default of T.
    /// </summary>
    public FlatMatrix(int width, int height)
    {
      _width = width;
      _height = height;
      _cells = new T[width * height];
    }

    /// <summary>
    /// Cells taken from data, row after row.
    /// </summary>
    public FlatMatrix(int width, int height, List<T> data) : this(width, height)
    {
      for (int i = 0; i < _cells.Length && i < data.Count; i++)
        _cells[i] = data[i];
    }

    public int ComputeId(int x, int y)
    {
      return x + y * _width;
    }

    /// <summary>
    /// The cell at (x, y), or outside when (x, y) is off the grid.
    /// </summary>
    public T Get(int x, int y, T outside)
    {
      if (x < 0 || y < 0 || x >= _width || y >= _height)
        return outside;
      return _cells[ComputeId(x, y)];
    }

    public void Set(int x, int y, T value)
    {
      _cells[ComputeId(x, y)] = value;
    }

    public FlatMatrix<T> Clone()
    {
      FlatMatrix<T> clone = new FlatMatrix<T>(_width, _height);
      System.Array.Copy(_cells, clone._cells, _cells.Length);
      return clone;
    }
  }
}
