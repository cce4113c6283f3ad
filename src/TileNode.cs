using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for grid tiles. Equality is by position, so two nodes on one tile compare equal.
/// </summary>
public abstract class TileNode
{
    public List<Agent> _presentAgents = new List<Agent>();

    public GridManager _grid;
    public Vector2 _position;

    /// <summary>
    /// Compares the positions of both sides; a null operand equals only null.
    /// </summary>
    public static bool operator ==(TileNode l, TileNode r)
    {
        if (l is null || r is null) { return l is null && r is null; }
        return l._position == r._position;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is TileNode))
            return false;
        else
            return _position == ((TileNode)obj)._position;
    }

    public override int GetHashCode()
    {
        // From the position, like Equals, so equal nodes find each other in a set or dictionary.
        return _position.GetHashCode();
    }

    public static bool operator !=(TileNode lhs, TileNode rhs)
    {
        return !(lhs == rhs);
    }

}
