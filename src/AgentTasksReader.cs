/*
 * Reads agent tasks from a scenario file into _agentsPos as start x, start y, goal x, goal y. The
 * first line is skipped, then exactly count lines are read, and any further lines are ignored.
 * Returns false if the file cannot be read, ends early, or has a line that fails to parse; tasks
 * added before the failure stay in the list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AgentTasksReader
{
    public List<Vector4> _agentsPos = new List<Vector4>();

    public bool readBenchmarkAgentsTasks(string filePath, int count)
    {
        try
        {
            using (StreamReader file = new StreamReader(filePath))
            {
                string line = file.ReadLine();

                for (int i = 0; i < count; i++ )
                {
                    line = file.ReadLine();
                    if (line == null) 
                    { 
                        Debug.Log("Wrong File Format.");
                        return false; 
                    }
                    Vector4 tasks = ParseTaskLine(line);

                    if (tasks == new Vector4(-1, -1, -1, -1))  
                    { 
                        Debug.Log("Wrong File Format."); 
                        return false; 
                    }

                    _agentsPos.Add(tasks);
                }
            }
            return true;
        }
        catch (IOException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return false;
        }
    }

    /// <summary>
    /// Splits on single spaces and tabs and parses columns 4 to 7 as integers, so "0 m 8 8 3 5 10
    /// 12 7.0" gives (3, 5, 10, 12). Any exception, such as a short line or a non-integer field,
    /// yields the (-1, -1, -1, -1) marker.
    /// </summary>
    private Vector4 ParseTaskLine(string line)
    {
        try
        {
            var taskLine = line.Split(new char[] { ' ', '\t' });
            int x1 = int.Parse(taskLine[4]);
            int y1 = int.Parse(taskLine[5]);
            int x2 = int.Parse(taskLine[6]);
            int y2 = int.Parse(taskLine[7]);
            return new Vector4(x1, y1, x2, y2);
        }
        catch (System.Exception)
        {
            return new Vector4(-1, -1, -1, -1);
        }
    }
}
