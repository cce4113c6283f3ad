/*
 * A directed link between two passable tiles, from _entry to _exit.
 */
using UnityEngine;

public class Edge
{
    public PassableTileNode _entry;

    public PassableTileNode _exit;

    public Edge(PassableTileNode a, PassableTileNode b)
    {
        _entry = a;
        _exit = b;
    }
}
