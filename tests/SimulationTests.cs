/*
 * Runs whole simulations from the menu: Host.Start picks the map, scenario and output and sets the
 * sliders, and Host.Results steps frames until the output file exists. Tests use either a maze
 * benchmark from the repository or tiny maps written to the temp directory, where each cost can be
 * counted by hand. The checks cover the results file, the console log (collisions are logged as
 * "CL" lines), the on-screen labels, agent positions and the camera. In world space x is the tile
 * column and y is minus the row. In these tests the time label counts one step for each frame
 * after the eighth.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SimulationTests
{
    private static readonly string Map = Host.Repository("Assets/Resources/mapf-map/maze-32-32-2.map");
    private static readonly string Scenario = Host.Repository("Assets/Resources/mapf-scen/mapf-scen-even/maze-32-32-2-even-1.scen");

    /// <summary>
    /// Each "AgentId:" line gives the digits after its first eight characters, up to the first tab,
    /// as the key, and the text after "TimeToFinish:" as the value; "AgentId:0\t...TimeToFinish:6"
    /// gives {0: 6}, and a repeated id would throw.
    /// </summary>
    private static Dictionary<int, int> TimesToFinish(string[] results) => results.Where(l => l.StartsWith("AgentId:"))
        .ToDictionary(l => int.Parse(l.Split('\t')[0].Substring(8)), l => int.Parse(l.Split("TimeToFinish:")[1]));

    [Fact]
    public void AMenuRunWritesTheResults()
    {
        var host = new Host();
        host.Start(Map, Scenario, 5);
        string[] results = host.Results();

        Dictionary<int, int> times = TimesToFinish(results);
        // The scenario's ninth column holds each task's optimal length; the version line is
        // skipped and the first five tasks are taken, parsed culture-invariantly, then truncated
        // to int.
        IEnumerable<int> optimal = File.ReadAllLines(Scenario).Skip(1).Take(5)
            .Select(l => (int)double.Parse(l.Split('\t')[8], CultureInfo.InvariantCulture));
        Assert.Equal(optimal, Enumerable.Range(0, 5).Select(i => times[i]));
        Assert.Equal("SumOfCosts:" + times.Values.Sum(), results[0]);
        Assert.Equal("Makespan:" + times.Values.Max(), results[1]);
    }

    [Fact]
    public void APlannedPathIsAShortestOneWhenATileIsReachedAgainMoreCheaply()
    {
        var host = new Host();
        // The walls make the straight distance of 6 unusable, and the shortest route is 8 steps.
        string map = host.Write("m.map", "type octile\nheight 5\nwidth 7\nmap\n@......\n..@..@.\n....@..\n.@@.@..\n@@@....\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t7\t5\t1\t1\t6\t2\t8\n"), 1);

        Assert.Equal(8, TimesToFinish(host.Results())[0]);
    }

    [Fact]
    public void AValidPathFromTheFileIsFollowedAndABrokenOneIsPlannedAgain()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 3\nwidth 5\nmap\n.....\n.@@@.\n.....\n");
        string scenario = host.Write("m.scen", "version 1\n0\tm.map\t5\t3\t0\t0\t4\t0\t4\n0\tm.map\t5\t3\t0\t2\t4\t2\t4\n");
        // The lines are read as (row,column). Agent 0 waits once on its way along row 0, which
        // makes 5 steps. Agent 1's second tuple jumps diagonally onto a wall, so it is expected to
        // be planned again at the optimal 4 and to be the only agent logged.
        host.Control("4", host.Write("paths.txt", "(0,0)(0,1)(0,1)(0,2)(0,3)(0,4)\n(2,0)(1,1)(2,2)(2,3)(2,4)\n"));
        host.Start(map, scenario, 2);

        Dictionary<int, int> times = TimesToFinish(host.Results());
        Assert.Equal(5, times[0]);
        Assert.Equal(4, times[1]);
        Assert.Contains("Wrong path in input file for agent 1", host.log.ToString());
        Assert.DoesNotContain("agent 0", host.log.ToString());
    }

    [Fact]
    public void APathFromTheFileStaysWithItsLineWhenAnEarlierTaskIsSkipped()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 5\nmap\n@....\n");
        string scenario = host.Write("m.scen", "version 1\n0\tm.map\t5\t1\t0\t0\t4\t0\t4\n0\tm.map\t5\t1\t1\t0\t4\t0\t3\n");
        // Agent 0 starts on the wall, so its task is skipped. The second path line must still go
        // to agent 1: one wait and three moves give 4, not the optimal 3.
        host.Control("4", host.Write("paths.txt", "(0,0)(0,1)(0,2)(0,3)(0,4)\n(0,1)(0,1)(0,2)(0,3)(0,4)\n"));
        host.Start(map, scenario, 2);

        Assert.Equal(4, TimesToFinish(host.Results())[1]);
        Assert.DoesNotContain("Wrong path", host.log.ToString());
    }

    [Fact]
    public void ASwapAndASharedTileAreCollisions()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 2\nwidth 4\nmap\n....\n....\n");
        // Agents 0 and 1 swap tiles at step 0, and agents 2 and 3 start together and both reach
        // (1,1) at step 1. The swap is reported at agent 0's start tile.
        string scenario = host.Write("m.scen", "version 1\n0\tm.map\t4\t2\t1\t0\t2\t0\t1\n0\tm.map\t4\t2\t2\t0\t1\t0\t1\n"
            + "0\tm.map\t4\t2\t0\t1\t1\t1\t1\n0\tm.map\t4\t2\t0\t1\t1\t1\t1\n");
        host.Start(map, scenario, 4);
        string[] results = host.Results();

        Assert.Contains("CL T000 A00 A01 E[1,0]<->[2,0]", host.log.ToString());
        Assert.Contains("CL T001 A02 A03 P[1,1]", host.log.ToString());
        Assert.Equal("NumberOfCollisions:2", results[2]);
        Assert.Contains("CollisionPos:1,1\tTime:1\tAgentID:2\tAgentID:3\t", results);
        Assert.Contains("CollisionPos:1,0\tTime:0\tAgentID:0\tAgentID:1\t", results);
    }

    [Fact]
    public void ADelayOfOneKeepsEveryAgentOnItsStart()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 4\nmap\n....\n");
        string scenario = host.Write("m.scen", "version 1\n0\tm.map\t4\t1\t0\t0\t3\t0\t3\n0\tm.map\t4\t1\t3\t0\t1\t0\t2\n");
        // "7 1" sets the delay probability to 1 before starting; after 40 frames the clock reads
        // 32 (frames 9 to 40), yet both agents still stand on their start tiles.
        host.Start(map, scenario, 2, "7 1");
        host.Run(40);

        Assert.Equal("Time: 32", host.label("Time"));
        Assert.Equal("Finished agents: 0/2", host.label("Finished"));
        Assert.Equal(new Vector3(0, 0), GameObject.Find("Agent 0").transform.position);
        Assert.Equal(new Vector3(3, 0), GameObject.Find("Agent 1").transform.position);
    }

    [Fact]
    public void TheKeysPauseStepRestartAndQuit()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 8\nmap\n........\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t8\t1\t0\t0\t7\t0\t7\n"), 1);
        host.Run(9);
        Assert.Equal("Time: 1", host.label("Time"));

        // After Space, nine frames add only one step; a RightArrow frame while paused adds exactly
        // one, which moves the agent one tile to x = 3.
        host.Run(1, KeyCode.Space);
        host.Run(8);
        Assert.Equal("Time: 2", host.label("Time"));
        host.Run(1, KeyCode.RightArrow);
        host.Run(4);
        Assert.Equal("Time: 3", host.label("Time"));
        Assert.Equal(new Vector3(3, 0), GameObject.Find("Agent 0").transform.position);

        host.Run(1, KeyCode.Escape);
        Assert.True(PlayerLoop.quit);
        // Escape only sets PlayerLoop.quit; R then reloads a scene holding the FileManager object
        // and no agents.
        host.Run(1, KeyCode.R);
        Assert.NotNull(GameObject.Find("FileManager"));
        Assert.Null(GameObject.Find("Agent 0"));
    }

    [Fact]
    public void TheLabelsCountStepsAndArrivals()
    {
        var host = new Host();
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 6\nmap\n......\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t6\t1\t0\t0\t1\t0\t1\n0\tm.map\t6\t1\t2\t0\t5\t0\t3\n"), 2);
        host.Run(8);
        Assert.Equal(new[] { "Time: 0", "Finished agents: 0/2" }, PlayerLoop.labels);
        host.Run(2);
        Assert.Equal(new[] { "Time: 2", "Finished agents: 1/2" }, PlayerLoop.labels);
        host.Run(3);
        Assert.Equal(new[] { "Time: 4", "Finished agents: 2/2" }, PlayerLoop.labels);
    }

    [Fact]
    public void TheMenuShowsWhatIsPicked()
    {
        var host = new Host();
        string text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

        host.Control("1", host.Write("first.map", ""));
        Assert.Equal("Selected file: first.map", text("SelectedMapFileText"));
        // An empty answer counts as a cancel, so the earlier pick stays; the label shows only the
        // file name, while mapFilePath keeps the full path.
        host.Control("1", "");
        Assert.Equal("Selected file: first.map", text("SelectedMapFileText"));
        Assert.Equal(Path.Combine(host.dir, "first.map"), FileManager.mapFilePath);

        host.Control("6 1");
        Assert.Equal("1 agent", text("AgentCountText"));
        // The text uses "agent" for one and "agents" otherwise.
        host.Control("6 35");
        Assert.Equal("35 agents", text("AgentCountText"));
        Assert.Equal(35, AgentCountSliderText.agentCount);
        host.Control("7 0.5");
        Assert.Equal("0.5", text("AgentDelayProbText"));
    }

    [Fact]
    public void TheMouseMovesAndZoomsTheCamera()
    {
        var host = new Host();
        host.Start(Map, Scenario, 1);
        Camera camera = Camera.main;
        Vector3 start = camera.transform.position;
        // An orthographic camera shows 2 × orthographicSize world units across the screen height,
        // so dragging with the right button by (100, 50) pixels moves the camera the opposite way
        // by that many pixels times this factor.
        float unitsPerPixel = 2 * camera.orthographicSize / Screen.height;

        Input.mousePosition = new Vector3(100, 100);
        Input.SetMouseButton(1, true);
        PlayerLoop.Frame();
        Input.mousePosition = new Vector3(200, 150);
        PlayerLoop.Frame();
        Input.SetMouseButton(1, false);
        Assert.Equal(start - new Vector3(100 * unitsPerPixel, 50 * unitsPerPixel), camera.transform.position);

        float size = camera.orthographicSize;
        // A wheel turn of 0.1 is expected to shrink the size by 5, compared to four decimal
        // places.
        Input.TurnWheel(0.1f);
        PlayerLoop.Frame();
        Assert.Equal(size - 5, camera.orthographicSize, 4);
    }
}
