/*
 * Grid node for an impassable tile, linking its square object, its position and its owning grid.
 */
using UnityEngine;

public class ObstacleTileNode : TileNode
{
    public ObstacleTileSquare _obstacleSquare;

    public ObstacleTileNode(ObstacleTileSquare s, Vector2 pos, GridManager grid)
    {
        _obstacleSquare = s;
        _position = pos;
        _grid = grid;
    }
}
