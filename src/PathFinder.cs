/*
 * Finds a shortest path between two walkable tiles with A*, where every edge costs 1 and the
 * estimate is the Manhattan distance. G-scores and back links live in local dictionaries, while
 * f-scores live in the static fScore so that each queued Node reads its priority from it. The
 * result is a queue of edges from start to end, empty when start equals end or when no path
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathFinder
{
    public Queue<Edge> FindPathToTarget(PassableTileNode start, PassableTileNode end)
    {
        return AStar(start, end);
    }

    /// <summary>
    /// Missing g-scores count as float.MaxValue, so the first route found to a tile always improves
    /// it. A tile whose score improves is queued, or if it is already waiting it is removed and
    /// enqueued again, because the queue keeps the priority given at enqueue time.
    /// </summary>
    private Queue<Edge> AStar(PassableTileNode start, PassableTileNode end)
    {
        PriorityQueue<Node, float> openSet = new PriorityQueue<Node, float>();
        Dictionary<PassableTileNode, PassableTileNode> cameFrom = new Dictionary<PassableTileNode, PassableTileNode>();
        Dictionary<PassableTileNode, float> gScore = new Dictionary<PassableTileNode, float>();
        gScore[start] = 0;
        fScore = new Dictionary<PassableTileNode, float>();
        fScore[start] = hScore(start, end);
        Node startNode = new Node(start);
        openSet.Enqueue(startNode, startNode._f);

        while (openSet.Count != 0)
        {
            PassableTileNode current = openSet.Dequeue()._current;

            // Equality here compares positions through the TileNode operator.
            if (current == end)
            {
                return ReconstructPath(cameFrom, current);
            }

            foreach (Edge edge in current._edges)
            {
                if (!gScore.ContainsKey(current))
                {
                    gScore[current] = float.MaxValue;
                }
                if (!gScore.ContainsKey(edge._exit))
                {
                    gScore[edge._exit] = float.MaxValue;
                }
                // Each edge costs 1, so a neighbour's tentative score is one more than the current
                // tile's.
                float tentative_gScore = gScore[current] + 1.0f;
                if (tentative_gScore < gScore[edge._exit])
                {
                    // going to the neighbour was better
                    cameFrom[edge._exit] = current;
                    gScore[edge._exit] = tentative_gScore;
                    fScore[edge._exit] = tentative_gScore + hScore(edge._exit, end);
                    bool exists = false;
                    Node queuedNode = null;
                    // Linear scan of the queue so a tile already waiting is not enqueued a second
                    // time, but queued again with its lower priority.
                    foreach (var openSetNode in openSet.UnorderedItems)
                    {
                        if (openSetNode.Item1._current == edge._exit)
                        {
                            exists = true;
                            queuedNode = openSetNode.Item1;
                        }
                    }
                    if (!exists)
                    {
                        Node nextNode = new Node(edge._exit);
                        openSet.Enqueue(nextNode, nextNode._f);
                    }
                    else
                    {
                        openSet.Remove(queuedNode, out _, out _);
                        openSet.Enqueue(queuedNode, queuedNode._f);
                    }
                }
            }
        }

        Debug.Log(string.Format("Path not found from start {0} to end {1}", start._position, end._position));
        return new Queue<Edge>();
    }

    /// <summary>
    /// Walks the back links from the end tile to the start, adding the predecessor's edge into each
    /// tile, then reverses; for links C←B←A the walk collects B→C, A→B and returns A→B, B→C.
    /// </summary>
    private Queue<Edge> ReconstructPath(Dictionary<PassableTileNode, PassableTileNode> cameFrom, PassableTileNode n)
    {
        Queue<Edge> path = new Queue<Edge>();
        while (cameFrom.ContainsKey(n))
        {
            PassableTileNode current = cameFrom[n];
            foreach (Edge edge in current._edges)
            {
                if (edge._exit == n)
                {
                    path.Enqueue(edge);
                }
            }
            n = current;
        }
        return new Queue<Edge>(path.Reverse());
    }

    /// <summary>
    /// Manhattan distance, which never exceeds the steps of a route made of unit up, down, left and
    /// right moves; from (1,2) to (4,0) it gives 3 + 2 = 5.
    /// </summary>
    private float hScore(PassableTileNode start, PassableTileNode end)
    {
        return Mathf.Abs(start._position.x - end._position.x) + Mathf.Abs(start._position.y - end._position.y);
    }

    /// <summary>
    /// Replaced at the start of every AStar call, and Node._f reads it, so a Node's priority
    /// reflects only the current search.
    /// </summary>
    public static Dictionary<PassableTileNode, float> fScore;

    private class Node
    {
        public PassableTileNode _current;
        public float _f
        {
            get { return fScore[_current]; }
        }
        public Node(PassableTileNode current)
        {
            _current = current;
        }
    }
}
