/*
 * Grid node for a walkable tile, holding directed edges from itself to its walkable neighbours for
 * the path finder and the path reader.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassableTileNode : TileNode
{
    public PassableTileSquare _passableSquare;

    private List<Vector2> _possibleMovements;

    public List<Edge> _edges = new List<Edge>();


    public PassableTileNode(PassableTileSquare s, Vector2 pos, GridManager grid)
    {
        _passableSquare = s;
        _position = pos;
        _grid = grid;
        InitializeMovements();
    }

    /// <summary>
    /// Adds one edge for each of the four orthogonal offsets whose position holds a passable tile,
    /// so the grid must be fully built first; each call appends to _edges without clearing it.
    /// </summary>
    public void FindNeighbours()
    {
        foreach (Vector2 move in _possibleMovements)
        {
            Vector2 newPosition = this._position + move;
            if (!(_grid.GetPassableTileAtPosition(newPosition) is null))
            {
                _edges.Add(new Edge(this, _grid.GetPassableTileAtPosition(newPosition)));
            }
        }
    }

    private void InitializeMovements()
    {
        _possibleMovements = new List<Vector2>()
            {
                new Vector2(0, 1), // up
                new Vector2(1, 0), // right
                new Vector2(0, -1), // down
                new Vector2(-1, 0) // left
        };
    }
}
