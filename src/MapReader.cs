/*
 * Loads a grid map from a text file into a list of character rows, indexed as _map[y][x].
 * readBenchmarkMap skips a header line, reads the height and width from the next two lines, skips
 * one more line, then reads exactly height rows of width cells each. Malformed content, and I/O or
 * argument errors, make it return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class MapReader
{
    public int _height;
    public int _width;
    // Load benchmark files into _map
    // Format reference at https://movingai.com/benchmarks/formats.html
    // Scenario files reference which map file to use
    public List<List<char>> _map = new List<List<char>>();

    /// <summary>
    /// Rows are appended to _map, so each load needs a fresh reader. After a failure the fields may
    /// hold partial values.
    /// </summary>
    public bool readBenchmarkMap(string filePath)
    {
        try
        {
            using (StreamReader file = new StreamReader(filePath))
            {
                // get rid of the first line
                string ln = file.ReadLine();
                // get the height
                ln = file.ReadLine();
                // For a line such as "height 32" the result is 32. A missing line arrives as null,
                // and the Where call throws ArgumentNullException, which is caught below as an
                // ArgumentException.
                Int32 parsedHeight = parseStringLineToInt(ln);
                if (parsedHeight > 0)
                {
                    _height = parsedHeight;
                }
                else
                {
                    return false;
                }
                
                // get width
                ln = file.ReadLine();
                Int32 parsedWidth = parseStringLineToInt(ln);
                if (parsedWidth > 0)
                {
                    _width = parsedWidth;
                }
                else
                {
                    return false;
                }

                // get rid of the next line
                ln = file.ReadLine();

                // Read the map
                for (int i = 0; i < _height; i++)
                {
                    ln = file.ReadLine();
                    if (ln == null)
                    {
                        Debug.Log("Wrong File Format.");
                        return false;
                    }
                    List<char> parsedLine = parseMapLine(ln, parsedWidth);
                    if (parsedLine == null)
                    {
                        Debug.Log("Wrong File Format.");
                        return false;
                    }
                    _map.Add(parsedLine);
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
        catch (ArgumentException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return false;
        }
    }

    private Int32 parseStringLineToInt(string line)
    {
        // Keeps every digit anywhere in the line, so "height 32" gives 32 and "a1b2" gives 12. A
        // line with no digits gives -1, which the caller rejects. A digit run too large for Int32
        // makes Int32.Parse throw OverflowException, which propagates to the caller.
        string valueAsAString = String.Join("", line.Where(c => Char.IsDigit(c)).ToArray());
        if (valueAsAString.Length > 0)
        {
            return Int32.Parse(valueAsAString);
        }
        return -1;
    }

    private List<char> parseMapLine(string line, int width)
    {
        try
        {
            List<char> returnLine = new List<char>();
            // Only the first width characters are read and any extra are ignored. A shorter line
            // throws IndexOutOfRangeException, which yields null.
            for (int i = 0; i < width; i++)
            {
                switch (line[i])
                {
                    case '.':
                    case 'S':
                    case 'T':
                    case 'W':
                    case '@':
                        returnLine.Add(line[i]);
                        break;
                    default:
                        // Any other character rejects the line and with it the whole map.
                        Debug.Log(string.Format("Unknown char in map: {0}", line[i]));
                        return null;
                }
            }
            return returnLine;
        } catch (IndexOutOfRangeException)
        {
            return null;
        }
    }
}
