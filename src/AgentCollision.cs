/*
 * Records the agents in one collision, the tile and the step, timed by the first agent's step
 * count, so the list must be non-empty.
 */
using System.Collections.Generic;

public class AgentCollision
{
    public List<Agent> _agents;
    public PassableTileNode _tile;
    public int _time;

    public AgentCollision(List<Agent> agents, PassableTileNode position)
    {
        _agents = agents;
        _tile = position;
        _time = agents[0]._steps;
    }
}
