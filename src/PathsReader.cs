/*
 * Reads stored paths from a text file, one path per line, and turns each line of coordinate pairs
 * into a queue of edges between the grid's passable tiles. Each line is parsed into tiles, and
 * consecutive tiles are then joined by looking up the matching edge.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PathsReader
{
    private GridManager gridManager;

    public PathsReader(GridManager gridManager)
    {
        this.gridManager = gridManager;
    }

    /// <summary>
    /// Reads exactly count lines; past the end of the file ReadLine gives null, which becomes an
    /// empty path. A line naming a tile that is not passable adds null to the list, and an I/O or
    /// argument error returns null for the whole result.
    /// </summary>
    public List<Queue<Edge>> readPaths(string filePath, int count)
    {
        List<Queue<Edge>> result = new List<Queue<Edge>>();
        try
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                for (int i = 0; i < count; i++)
                {
                    string line = reader.ReadLine();
                    Queue<Edge> path = processPath(line);
                    result.Add(path);
                }
            }
            return result;
        }
        catch (IOException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return null;
        }
        catch (System.ArgumentException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return null;
        }

    }

    /// <summary>
    /// Each pair is read as digits, one separator character, then digits, with the first number
    /// taken as y: (3,5) gives y = 3, x = 5 and the tile at (5, 3).
    /// </summary>
    private Queue<Edge> processPath(string path)
    {
        Queue<PassableTileNode> nodes = new Queue<PassableTileNode>();
        while (path != null && path.IndexOf('(') != -1)
        {
            int index = path.IndexOf('(');
            index++;
            int y = processNumber(path, ref index);
            index++;
            int x = processNumber(path, ref index);

            path = path.Substring(index);

            PassableTileNode tile = gridManager.GetPassableTileAtPosition(new Vector3(x, y));
            if (tile is null) { return null; }
            nodes.Enqueue(tile);
        }

        return getEdgePath(nodes);
    }

    private int processNumber(string path, ref int index)
    {
        int result = 0;
        while (char.IsNumber(path[index]))
        {
            char c = path[index];
            int digit = c - '0';
            result = result * 10 + digit;
            index++;
        }
        return result;
    }

    /// <summary>
    /// A repeated tile enqueues null as a wait step; where two consecutive tiles share no edge,
    /// nothing is added for that step.
    /// </summary>
    private Queue<Edge> getEdgePath(Queue<PassableTileNode> nodes)
    {
        Queue<Edge> edgePath = new Queue<Edge>();
        while (nodes.Count > 1)
        {
            PassableTileNode entry = nodes.Dequeue();
            if (entry == nodes.Peek())
            {
                edgePath.Enqueue(null);
            }
            foreach (Edge edge in entry._edges)
            {
                if (edge._exit == nodes.Peek())
                {
                    edgePath.Enqueue(edge);
                    break;
                }
            }
        }

        return edgePath;
    }
}
