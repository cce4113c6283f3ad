/*
 * Builds and runs the agents of one simulation. GenerateAgents reads start/goal pairs, creates an
 * Agent with its sprite, target marker and id label, then gives each agent a path, either from a
 * paths file or from its own search. UpdateAgents advances every agent by one tick in three
 * phases: all moves are chosen, the chosen moves are checked for head-on swaps, and only then do
 * agents move, so every decision sees the same positions. PrintResults writes the finished agents'
 * step counts, the collisions and the SocialLaws statistics to a file. GenerateAgents must run
 * before UpdateAgents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AgentManager : MonoBehaviour
{
    [SerializeField] private AgentCircle _agentBody;
    [SerializeField] private TargetSquare _target;
    [SerializeField] private AgentNumberText _numberText;

    /// <summary>
    /// Every created agent in creation order; entries are only ever added, and finished agents are
    /// marked inactive rather than removed.
    /// </summary>
    private List<Agent> _agents = new List<Agent>();
    /// <summary>
    /// Agents in the order they reached their targets; UpdateAgents compares its size with _agents
    /// to detect the end of the run.
    /// </summary>
    private List<Agent> _finishedAgents = new List<Agent>();
    /// <summary>
    /// Swap collisions from every tick; it is never cleared, so it covers the whole run.
    /// </summary>
    private List<AgentCollision> _edgeCollisions = new List<AgentCollision>();

    /// <summary>
    /// The empty setter ignores assigned values, so reads always return _finishedAgents.Count.
    /// </summary>
    public int _finishedAgentsCount
    {
        get { return _finishedAgents.Count; }
        private set { }
    }

    /// <summary>
    /// A non-empty FileManager.scenarioFilePath takes precedence over scenarioName. If the tasks
    /// cannot be read, no agents are created and no paths are assigned.
    /// </summary>
    public void GenerateAgents(GridManager grid, int agentsCount, string scenarioName, int agentVisibilityRange, string pathsFileName)
    {
        AgentTasksReader taskReader = new AgentTasksReader();
        bool tasksRead;
        if (FileManager.scenarioFilePath != null && FileManager.scenarioFilePath != "")
        {
            tasksRead = taskReader.readBenchmarkAgentsTasks(FileManager.scenarioFilePath, agentsCount);
        }
        else
        {
            tasksRead = taskReader.readBenchmarkAgentsTasks("Assets/Resources/mapf-scen/" + scenarioName, agentsCount);
        }
        if (!tasksRead) { return; }

        // Tasks are passed by index, so agent i gets the i-th task line after the header.
        CreateAgents(agentsCount, taskReader._agentsPos, agentVisibilityRange, grid);

        ProcessPathsToTarget(pathsFileName, grid, agentsCount);
    }

    /// <summary>
    /// Runs one tick and returns true once every created agent has finished; with no agents it
    /// returns true at once, because both counts are 0. Example: an agent three edges from its
    /// goal, with no delays or detours, moves on ticks 1–3 (steps 3); on tick 4 ChooseNextStep
    /// returns false, so it is hidden and counted with steps still 3.
    /// </summary>
    public bool UpdateAgents()
    {
        if (_finishedAgents.Count == _agents.Count) { return true; }

        foreach (var agent in _agents)
        {
            if (!agent._isActive) { continue; }
            // An agent found on its target is retired before the collision check and the move
            // phase, so it takes no step this tick and is skipped in every later tick.
            if (!agent.ChooseNextStep())
            {
                agent._isActive = false;
                agent.Disappear();
                _finishedAgents.Add(agent);

                _finishedAgentsCount += 1;
            }
        }

        // Runs after every agent has chosen and before any moves, so it compares the intended
        // edges of the same tick. Collisions are only recorded; both agents still make their
        // steps.
        CheckForEdgeCollisions();
        
        foreach (var agent in _agents)
        {
            if (!agent._isActive) { continue; }
            agent.MakeStep();
            // Counted for every active agent, including one waiting this tick with a null
            // _nextStep, so _steps measures elapsed ticks rather than edges travelled.
            agent._steps++;
        }

        return false;
    }

    /// <summary>
    /// Writes the metrics one per line, then one tab-separated line per finished agent, per
    /// collision and per social-law use. Only finished agents count toward SumOfCosts and Makespan:
    /// with steps 5 and 8 the file starts with SumOfCosts:13 and Makespan:8. An existing file is
    /// overwritten.
    /// </summary>
    public void PrintResults(string outputFileName, List<AgentCollision> collisionList)
    {
        try
        {
            using (StreamWriter outputFile = new StreamWriter(outputFileName))
            {
                int sumOfCosts = 0;
                int makespan = 0;
                int numberOfCollisions = 0;
                int numberOfSocialLawsUsed = 0;
                foreach (var agent in _finishedAgents)
                {
                    if (agent._steps > makespan)
                        makespan = agent._steps;

                    sumOfCosts += agent._steps;
                }

                outputFile.WriteLine($"SumOfCosts:{sumOfCosts}");
                outputFile.WriteLine($"Makespan:{makespan}");

                // The total adds the caller's collisions to the swap collisions from UpdateAgents;
                // both lists are printed below in that same order.
                numberOfCollisions += collisionList.Count;
                numberOfCollisions += _edgeCollisions.Count;
                outputFile.WriteLine($"NumberOfCollisions:{numberOfCollisions}");

                // Counts the entries in the static SocialLaws statistics, which nothing in this
                // class resets.
                numberOfSocialLawsUsed += SocialLaws._socialRulesStat.Count;
                outputFile.WriteLine($"NumberOfSLsUsed:{numberOfSocialLawsUsed}");


                foreach (var agent in _finishedAgents)
                {
                    outputFile.Write($"AgentId:{agent._id}\t");
                    outputFile.Write($"Start:{agent._start._position.x},{agent._start._position.y}\t");
                    outputFile.Write($"Finish:{agent._target._position.x},{agent._target._position.y}\t");
                    // The "\n" is written explicitly, so these lines end with a bare line feed on
                    // any platform.
                    outputFile.Write($"TimeToFinish:{agent._steps}\n");
                }

                foreach (var collision in collisionList)
                {
                    PrintCollision(collision, outputFile);
                }

                foreach (var collision in _edgeCollisions)
                {
                    PrintCollision(collision, outputFile);
                }

                foreach (var rulesStat in SocialLaws._socialRulesStat)
                {
                    PrintSocialRule(rulesStat, outputFile);
                }


            }

        }
        catch (System.IO.IOException)
        {
            // Both handlers only log, so the caller receives no signal that writing failed.
            Debug.Log("Unable to write to file: " + outputFileName);
        }
        catch (System.UnauthorizedAccessException)
        {
            Debug.Log("UnAuthorized to write to file: " + outputFileName + ", run this app as administrator.");
        }
    }


    /// <summary>
    /// agentsPosition must hold at least agentsCount entries, which a successful
    /// readBenchmarkAgentsTasks ensures. Tasks whose tiles are not passable are skipped, so _agents
    /// can end up shorter than agentsCount while every agent keeps its task index as id.
    /// </summary>
    private void CreateAgents(int agentsCount, List<Vector4> agentsPosition, int agentVisibilityRange, GridManager grid)
    {
        for (int i = 0; i < agentsCount; i++)
        {
            CreateAgent(i, agentsPosition, agentVisibilityRange, grid);
        }
    }

    private void CreateAgent(int index, List<Vector4> agentsPosition, int agentVisibilityRange, GridManager grid)
    {
        // Each Vector4 packs one task as start x, start y, goal x, goal y.
        float x1 = agentsPosition[index][0];
        float y1 = agentsPosition[index][1];
        float x2 = agentsPosition[index][2];
        float y2 = agentsPosition[index][3];

        // Both tiles are checked before anything is instantiated, so a rejected task leaves
        // nothing in the scene.
        var start = grid.GetPassableTileAtPosition(new Vector3(x1, y1));
        if (start == null) 
        {
            Debug.Log("Accessing tile at wrong position, check input files compabitility.");
            return; 
        }
        var end = grid.GetPassableTileAtPosition(new Vector3(x2, y2));
        if (end == null) 
        {
            Debug.Log("Accessing tile at wrong position, check input files compabitility.");
            return; 
        }

        AgentCircle agentBody = CreateAgentBody(index, x1, y1);

        var targetSquare = CreateAgentTargetSquare(index, x2, y2);

        var idText = CreateAgentIdText(index, x1, y1);

        // The id equals the task index; the output and the path lookup in ProcessPathsToTarget
        // both rely on this.
        Agent agent = new Agent(agentBody, start, end, targetSquare, idText, agentVisibilityRange, index);

        _agents.Add(agent);

        // Registers the agent on its start tile, as MakeStep does after each move, so tile
        // occupancy is correct from tick 0.
        start._presentAgents.Add(agent);
    }

    private AgentCircle CreateAgentBody(int index, float x, float y)
    {
        // Spawned at (x, -y) so the first placement matches AgentCircle.UpdatePosition, which
        // negates y on every move.
        var agentBody = Instantiate(_agentBody, new Vector3(x, -y), Quaternion.identity);
        agentBody.name = "Agent " + index;
        // The colour depends only on the index, so an agent and its target match, and indices 100
        // apart share a colour.
        agentBody._spriteRenderer.color = Diff100Colors.GetColor(index);

        return agentBody;
    }

    private TargetSquare CreateAgentTargetSquare(int index, float x, float y)
    {
        var agentTargetSquare = Instantiate(_target, new Vector3(x, -y), Quaternion.identity);
        agentTargetSquare.name = "Target " + index;
        agentTargetSquare._spriteRenderer.color = Diff100Colors.GetColor(index);
        // SpriteRenderer.size only takes effect in Sliced or Tiled mode; halving it draws the
        // marker at half the sprite's size.
        agentTargetSquare._spriteRenderer.drawMode = SpriteDrawMode.Sliced;
        agentTargetSquare._spriteRenderer.size = agentTargetSquare._spriteRenderer.size/2;

        return agentTargetSquare;
    }

    private AgentNumberText CreateAgentIdText(int index, float x, float y)
    {
        var agentIdText = Instantiate(_numberText, new Vector3(x, -y), Quaternion.identity);
        // The label text is on a child TextMesh, hence GetComponentInChildren.
        agentIdText.GetComponentInChildren<TextMesh>().text = index.ToString();
        agentIdText.name = "Agent number " + index;

        return agentIdText;
    }

    /// <summary>
    /// With a paths file, each agent gets the path stored at its id, and SetPathToTarget checks it
    /// and falls back to a search if it is invalid. Without a file, every agent searches from its
    /// current tile.
    /// </summary>
    private void ProcessPathsToTarget(string pathsFileName, GridManager grid, int agentsCount)
    {
        if (pathsFileName != null)
        {
            PathsReader pathsReader = new PathsReader(grid);
            var paths = pathsReader.readPaths(pathsFileName, agentsCount);
            try
            {
                // Agent ids are scenario lines, so a skipped task leaves its path unused.
                for (int i = 0; i < _agents.Count; i++)
                {
                    // An ArgumentOutOfRangeException from this lookup stops the loop, so agents
                    // not yet reached get no path assigned here.
                    _agents[i].SetPathToTarget(paths[_agents[i]._id]);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                Debug.Log("Wrong paths in path file");
            }
        }
        else
        {
            foreach (var agent in _agents)
            {
                agent.FindPathToTarget();
            }
        }
    }

    /// <summary>
    /// Checks each unordered pair once, because j starts at i+1; n agents cost n(n-1)/2 checks per
    /// tick, so 4 agents give 6. A swap is two agents taking one edge in opposite directions, one
    /// going A to B while the other goes B to A; two agents entering the same tile are not checked
    /// here.
    /// </summary>
    private void CheckForEdgeCollisions()
    {
        for (int i = 0; i < _agents.Count; i++)
        {
            for (int j = i + 1; j < _agents.Count; j++)
            {
                var agent1 = _agents[i];
                var agent2 = _agents[j];

                // A null step means the agent waits, and a waiting agent cannot take part in a
                // swap.
                if (agent1._nextStep != null && agent2._nextStep != null)
                {
                    if (agent1._nextStep._entry == agent2._nextStep._exit && agent1._nextStep._exit == agent2._nextStep._entry)
                    {
                        // The collision is placed on agent1's current tile and timed by agent1's
                        // step count through the AgentCollision constructor; each pair is visited
                        // once, so it is recorded once per tick.
                        _edgeCollisions.Add(new AgentCollision(new List<Agent> { agent1, agent2 }, agent1._currentPosition));
                        // Log format: "CL", the tick padded to three digits, both ids padded to
                        // two digits, then the endpoints of agent1's edge.
                        Debug.Log(string.Format("CL T{0:000} A{1:00} ", agent1._steps, agent1._id)
                                + string.Format("A{0:00} ", agent2._id)
                                + $"E[{agent1._nextStep._entry._position.x},{agent1._nextStep._entry._position.y}]<->[{agent1._nextStep._exit._position.x},{agent1._nextStep._exit._position.y}]");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes one line: tile, time, then one AgentID field for each agent in the collision.
    /// </summary>
    private void PrintCollision(AgentCollision collision, StreamWriter writer)
    {
        writer.Write($"CollisionPos:{collision._tile._position.x},{collision._tile._position.y}\t");
        writer.Write($"Time:{collision._time}\t");
        foreach (var agent in collision._agents)
        {
            writer.Write($"AgentID:{agent._id}\t");
        }
        writer.Write("\n");
    }

    /// <summary>
    /// Writes one line per social-law use: its index, time and tile position.
    /// </summary>
    private void PrintSocialRule(SocialLaws.SocialLawStat stat, StreamWriter writer)
    {
        writer.Write($"SocialLaw:{stat.index}\t");
        writer.Write($"Time:{stat.time}\t");
        writer.Write($"Position:{stat.place._position.x},{stat.place._position.y}");
        writer.Write($"\n");
    }
}


/// <summary>
/// Fixed palette of 100 colours that tells agents apart by index.
/// </summary>
public static class Diff100Colors
{
    public static List<Color32> colors;

    /// <summary>
    /// Maps any index into 0..99 by mirroring negatives and then wrapping: 137 gives 37, -5 gives 5
    /// and -137 gives 37.
    /// </summary>
    public static Color32 GetColor(int index)
    {
        if(index < 0) {index = -index;}
        if (index >= 100) { index %= 100; }
        return colors[index];
    }

    /// <summary>
    /// The static constructor runs before the first access to the class, so colors always holds all
    /// 100 entries when GetColor indexes it.
    /// </summary>
    static Diff100Colors()
    {
        List<Color32> colorsList = new List<Color32>();
        colorsList.Add(new Color32(211, 171, 95, 255));
        colorsList.Add(new Color32(80, 42, 184, 255));
        colorsList.Add(new Color32(99, 229, 66, 255));
        colorsList.Add(new Color32(157, 63, 223, 255));
        colorsList.Add(new Color32(164, 234, 53, 255));
        colorsList.Add(new Color32(219, 72, 226, 255));
        colorsList.Add(new Color32(71, 180, 47, 255));
        colorsList.Add(new Color32(117, 97, 236, 255));
        colorsList.Add(new Color32(223, 237, 61, 255));
        colorsList.Add(new Color32(51, 24, 116, 255));
        colorsList.Add(new Color32(141, 221, 91, 255));
        colorsList.Add(new Color32(208, 44, 179, 255));
        colorsList.Add(new Color32(84, 224, 118, 255));
        colorsList.Add(new Color32(228, 48, 153, 255));
        colorsList.Add(new Color32(167, 195, 32, 255));
        colorsList.Add(new Color32(83, 79, 191, 255));
        colorsList.Add(new Color32(230, 205, 49, 255));
        colorsList.Add(new Color32(129, 49, 159, 255));
        colorsList.Add(new Color32(176, 218, 92, 255));
        colorsList.Add(new Color32(197, 103, 221, 255));
        colorsList.Add(new Color32(217, 234, 104, 255));
        colorsList.Add(new Color32(72, 68, 148, 255));
        colorsList.Add(new Color32(122, 170, 48, 255));
        colorsList.Add(new Color32(232, 98, 196, 255));
        colorsList.Add(new Color32(57, 146, 49, 255));
        colorsList.Add(new Color32(163, 54, 141, 255));
        colorsList.Add(new Color32(160, 225, 126, 255));
        colorsList.Add(new Color32(44, 21, 70, 255));
        colorsList.Add(new Color32(213, 239, 137, 255));
        colorsList.Add(new Color32(89, 123, 221, 255));
        colorsList.Add(new Color32(222, 169, 48, 255));
        colorsList.Add(new Color32(162, 123, 220, 255));
        colorsList.Add(new Color32(163, 167, 55, 255));
        colorsList.Add(new Color32(96, 38, 102, 255));
        colorsList.Add(new Color32(91, 239, 193, 255));
        colorsList.Add(new Color32(231, 60, 30, 255));
        colorsList.Add(new Color32(83, 222, 229, 255));
        colorsList.Add(new Color32(216, 46, 60, 255));
        colorsList.Add(new Color32(73, 200, 163, 255));
        colorsList.Add(new Color32(220, 53, 98, 255));
        colorsList.Add(new Color32(140, 223, 152, 255));
        colorsList.Add(new Color32(214, 77, 136, 255));
        colorsList.Add(new Color32(101, 171, 92, 255));
        colorsList.Add(new Color32(210, 121, 198, 255));
        colorsList.Add(new Color32(78, 114, 26, 255));
        colorsList.Add(new Color32(144, 39, 96, 255));
        colorsList.Add(new Color32(232, 212, 110, 255));
        colorsList.Add(new Color32(30, 40, 73, 255));
        colorsList.Add(new Color32(213, 128, 35, 255));
        colorsList.Add(new Color32(98, 156, 224, 255));
        colorsList.Add(new Color32(222, 99, 40, 255));
        colorsList.Add(new Color32(137, 197, 229, 255));
        colorsList.Add(new Color32(226, 89, 74, 255));
        colorsList.Add(new Color32(74, 160, 115, 255));
        colorsList.Add(new Color32(161, 45, 43, 255));
        colorsList.Add(new Color32(184, 233, 188, 255));
        colorsList.Add(new Color32(43, 17, 32, 255));
        colorsList.Add(new Color32(203, 212, 139, 255));
        colorsList.Add(new Color32(69, 69, 118, 255));
        colorsList.Add(new Color32(226, 146, 85, 255));
        colorsList.Add(new Color32(76, 109, 162, 255));
        colorsList.Add(new Color32(161, 71, 23, 255));
        colorsList.Add(new Color32(78, 150, 180, 255));
        colorsList.Add(new Color32(231, 119, 99, 255));
        colorsList.Add(new Color32(23, 33, 46, 255));
        colorsList.Add(new Color32(231, 213, 182, 255));
        colorsList.Add(new Color32(88, 35, 62, 255));
        colorsList.Add(new Color32(185, 228, 221, 255));
        colorsList.Add(new Color32(120, 39, 31, 255));
        colorsList.Add(new Color32(135, 193, 166, 255));
        colorsList.Add(new Color32(138, 53, 74, 255));
        colorsList.Add(new Color32(55, 110, 51, 255));
        colorsList.Add(new Color32(229, 169, 226, 255));
        colorsList.Add(new Color32(36, 55, 28, 255));
        colorsList.Add(new Color32(170, 154, 217, 255));
        colorsList.Add(new Color32(151, 123, 37, 255));
        colorsList.Add(new Color32(142, 93, 148, 255));
        colorsList.Add(new Color32(136, 147, 86, 255));
        colorsList.Add(new Color32(211, 123, 158, 255));
        colorsList.Add(new Color32(55, 99, 65, 255));
        colorsList.Add(new Color32(202, 95, 106, 255));
        colorsList.Add(new Color32(77, 159, 154, 255));
        colorsList.Add(new Color32(85, 33, 31, 255));
        colorsList.Add(new Color32(215, 198, 220, 255));
        colorsList.Add(new Color32(87, 85, 27, 255));
        colorsList.Add(new Color32(148, 144, 172, 255));
        colorsList.Add(new Color32(121, 77, 37, 255));
        colorsList.Add(new Color32(61, 90, 111, 255));
        colorsList.Add(new Color32(226, 153, 128, 255));
        colorsList.Add(new Color32(25, 57, 56, 255));
        colorsList.Add(new Color32(212, 159, 165, 255));
        colorsList.Add(new Color32(66, 49, 31, 255));
        colorsList.Add(new Color32(161, 171, 151, 255));
        colorsList.Add(new Color32(64, 50, 63, 255));
        colorsList.Add(new Color32(193, 164, 122, 255));
        colorsList.Add(new Color32(68, 114, 112, 255));
        colorsList.Add(new Color32(172, 104, 73, 255));
        colorsList.Add(new Color32(118, 89, 107, 255));
        colorsList.Add(new Color32(107, 107, 81, 255));
        colorsList.Add(new Color32(151, 114, 109, 255));
        colors = colorsList;
    }
}
