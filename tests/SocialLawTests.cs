/*
 * Each test loads a law file through control 5, and sometimes a path file through control 4,
 * before starting from the menu. It then checks where an agent stands mid-run and the results
 * file's "SocialLaw:" lines, whose count must equal the "NumberOfSLsUsed:" line at index 3. It
 * also checks the console's "SL" lines, one for each use.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialLawTests
{
    [Fact]
    public void AnOrderTakesTheAgentOffItsPlanAndItStillArrives()
    {
        var host = new Host();
        // The law fires at step 0 on the start tile and turns the agent off row 0, so after nine
        // frames it stands in row 1 (world y of -1). It still arrives, at 6 rather than the
        // straight route's 4.
        host.Control("5", host.Write("laws.txt", "+(O5)(P3)>(R100)\n"));
        string map = host.Write("m.map", "type octile\nheight 2\nwidth 5\nmap\n.....\n.....\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t5\t2\t0\t0\t4\t0\t4\n"), 1);
        host.Run(9);
        Assert.Equal(new Vector3(0, -1), GameObject.Find("Agent 0").transform.position);

        string[] results = host.Results();
        string[] uses = results.Where(l => l.StartsWith("SocialLaw:")).ToArray();
        Assert.Contains("AgentId:0\tStart:0,0\tFinish:4,0\tTimeToFinish:6", results);
        Assert.Equal("SocialLaw:1\tTime:0\tPosition:0,0", uses[0]);
        Assert.Equal("NumberOfSLsUsed:" + uses.Length, results[3]);
        Assert.Equal(uses.Length, host.log.ToString().Split('\n').Count(l => l.StartsWith("SL T")));
        Assert.Contains("SL T000 A00 N01 P[0,0]", host.log.ToString());
    }

    [Fact]
    public void AStayLawHoldsTheAgentWhileItsConditionHolds()
    {
        var host = new Host();
        host.Control("4", host.Write("paths.txt", "(0,0)(0,1)(0,2)(0,3)(0,4)\n(0,1)(0,1)(0,1)(0,2)(0,3)\n"));
        // Agent 1's path file keeps it on tile 1 for the first steps. The three recorded uses of
        // the stay law match the three steps that stretch agent 0's four-step route to 7.
        host.Control("5", host.Write("laws.txt", "+(A1)>(S100)\n"));
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 5\nmap\n.....\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t5\t1\t0\t0\t4\t0\t4\n0\tm.map\t5\t1\t1\t0\t3\t0\t2\n"), 2);
        string[] results = host.Results();

        Assert.Contains("AgentId:0\tStart:0,0\tFinish:4,0\tTimeToFinish:7", results);
        Assert.Equal("NumberOfSLsUsed:3", results[3]);
        Assert.Contains("SL T002 A00 N01 P[0,0]", host.log.ToString());
    }

    [Fact]
    public void AnOffGridTileIsAnObstacleAndNoMoveLeadsThere()
    {
        var host = new Host();
        host.Control("5", host.Write("laws.txt", "+(A1)>(S100)\n+(O3)>(R100)\n"));
        string map = host.Write("m.map", "type octile\nheight 1\nwidth 4\nmap\n....\n");
        host.Start(map, host.Write("m.scen", "version 1\n0\tm.map\t4\t1\t0\t0\t3\t0\t3\n"), 1);
        // Twenty frames run steps 0 to 11. The agent must still be on its start tile, law 2 must
        // have been used at step 11, and the log must hold no exception.
        host.Run(20);

        Assert.Contains("Invalid Social Rules number 2", host.log.ToString());
        Assert.Contains("SL T011 A00 N02 P[0,0]", host.log.ToString());
        Assert.Equal(new Vector3(0, 0), GameObject.Find("Agent 0").transform.position);
        Assert.DoesNotContain("Exception", host.log.ToString());
    }
}
