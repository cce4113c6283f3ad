/*
 * Each test writes text to a temporary file, passes its path straight to a reader without loading
 * a scene, and checks the returned bool and the fields the reader fills. The map and scenario
 * readers are expected to return false for a file with one bad row. The social-law reader still
 * returns true and keeps only the laws it can use.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The scripts keep their state in static fields, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ReaderTests
{
    private static string Write(string text)
    {
        // GetTempFileName creates a new empty file with a unique name, which WriteAllText then
        // fills; the files are left behind.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void MapReaderReadsTheRows()
    {
        var reader = new MapReader();
        Assert.True(reader.readBenchmarkMap(Write("type octile\nheight 2\nwidth 3\nmap\n.@T\nSW.\n")));
        Assert.Equal(2, reader._height);
        Assert.Equal(3, reader._width);
        Assert.Equal(new[] { '.', '@', 'T' }, reader._map[0]);
        Assert.Equal(new[] { 'S', 'W', '.' }, reader._map[1]);
    }

    /// <summary>
    /// The three maps are bad because of a letter the good map does not use, a second row of two
    /// characters against width 3, and a file that ends after its type line.
    /// </summary>
    [Theory]
    [InlineData("type octile\nheight 2\nwidth 3\nmap\n.x.\n...\n")]
    [InlineData("type octile\nheight 2\nwidth 3\nmap\n...\n..\n")]
    [InlineData("type octile\n")]
    public void MapReaderRejectsABadMap(string map)
    {
        Assert.False(new MapReader().readBenchmarkMap(Write(map)));
    }

    [Fact]
    public void AgentTasksReaderReadsTheTasks()
    {
        var reader = new AgentTasksReader();
        // Columns four to seven of each tab-separated line become the Vector4: start x and y, then
        // goal x and y.
        Assert.True(reader.readBenchmarkAgentsTasks(Write("version 1\n0\tm.map\t8\t8\t1\t2\t3\t4\t4\n0\tm.map\t8\t8\t5\t6\t7\t0\t6\n"), 2));
        Assert.Equal(new[] { new Vector4(1, 2, 3, 4), new Vector4(5, 6, 7, 0) }, reader._agentsPos);
    }

    /// <summary>
    /// The first case gives one task where two are asked for, and the second writes a coordinate as
    /// a word.
    /// </summary>
    [Theory]
    [InlineData("version 1\n0\tm.map\t8\t8\t1\t2\t3\t4\t4\n")]
    [InlineData("version 1\n0\tm.map\t8\t8\t1\t2\t3\t4\t4\n0\tm.map\t8\t8\t5\tsix\t7\t0\t6\n")]
    public void AgentTasksReaderRejectsABadScenario(string scenario)
    {
        Assert.False(new AgentTasksReader().readBenchmarkAgentsTasks(Write(scenario), 2));
    }

    [Fact]
    public void SocialLawsKeepTheGoodLawsAndSkipTheBadOnes()
    {
        // Only the first and last of the six law lines are expected to stay; the N state,
        // positions 0 and 25 and the letter X are dropped, and the line without '+' is not
        // counted.
        string file = "a comment\n+(A1)(O3)>(F70)(S30)\n+(N2)>(S50)(F40)\n+(A0)>(S100)\n+(A25)>(S100)\n+(X1)>(S100)\n+(P24)>(R100)\n";
        Assert.True(new SocialLaws().readSocialLaw(Write(file)));

        Assert.Equal(2, SocialLaws._socialRules.Count);
        SocialLaws.SocialLaw first = SocialLaws._socialRules[0];
        Assert.Equal(new[] { (SocialLaws.SocialLaw.State.Agent, 1), (SocialLaws.SocialLaw.State.Obstacle, 3) },
            first.rules.ConvertAll(r => (r.state, r.position)));
        // The percentages become fractions, so F70 gives 0.7, and rounding to six places absorbs
        // floating-point error.
        Assert.Equal(new[] { (SocialLaws.SocialLaw.Order.Forward, 0.7), (SocialLaws.SocialLaw.Order.Stay, 0.3) },
            first.ordersDistribution.ConvertAll(o => (o.order, System.Math.Round(o.prob, 6))));
        SocialLaws.SocialLaw second = SocialLaws._socialRules[1];
        Assert.Equal(SocialLaws.SocialLaw.State.Passable, second.rules[0].state);
        Assert.Equal(24, second.rules[0].position);
        Assert.Equal(SocialLaws.SocialLaw.Order.Right, second.getOrder());
    }
}
