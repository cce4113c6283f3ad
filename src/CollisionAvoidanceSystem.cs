/*
 * Decides each step of an agent by checking the tiles around it against an ordered list of social
 * laws, then falling back to its planned path. GetNextMovement reorders the agent's visible area
 * by the direction of the next planned edge. applySocialRules then tests each law in turn and
 * stores the move ordered by the first matching law in the shared nextEdge field. That move either
 * matches the planned edge, which is then consumed, replaces it and triggers replanning from its
 * exit, or is null, so the agent waits with its path left queued.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CollisionAvoidanceSystem
{
    /// <summary>
    /// Result slot written by applySocialRules and read back by GetNextMovement; reset to null at
    /// the start of each call so a move chosen for an earlier agent is never reused.
    /// </summary>
    private Edge nextEdge;

    /// <summary>
    /// Returns the edge to take this step, or null to stay put. An empty queue yields null at once,
    /// and a null head is dequeued and returned, which consumes it.
    /// </summary>
    public Edge GetNextMovement(Agent agent, PassableTileNode currentPos, List<TileNode> visibleArea, Queue<Edge> pathToTarget)
    {
        nextEdge = null;
        if (pathToTarget.Count == 0)
            return null;

        if (pathToTarget.Peek() != null)
        {
            List<TileNode> extractedTiles = getTilesInOrderOfSocialRules(visibleArea, pathToTarget.Peek());
            // True means a law fired. If it ordered the planned edge, the plan advances. A
            // different edge sends the agent off-plan and its path is recomputed from that edge's
            // exit. A Stay, or a move whose edge was not found, returns null and keeps the plan
            // queued.
            if (applySocialRules(extractedTiles, agent))
            {
                if (nextEdge == pathToTarget.Peek())
                {
                    return pathToTarget.Dequeue();
                }
                else if (nextEdge != null)
                {
                    agent.FindPathToTargetFrom(nextEdge._exit);
                }
                return nextEdge;
            }
        }

        // No law matched, or the step direction fit none of the four cases, so the planned edge is
        // taken as it is.
        return pathToTarget.Dequeue();
    }

    /// <summary>
    /// Reorders the visible area so that index 0 is the agent's tile and the rest follow a fixed
    /// order chosen by which orthogonal neighbour the next step enters. The index tables reach 24,
    /// so the area must hold at least 25 tiles, as the 5 by 5 square from a visibility range of 2
    /// does. A step that is not one orthogonal tile away matches no branch and returns an empty
    /// list, which applySocialRules treats as no match.
    /// </summary>
    private List<TileNode> getTilesInOrderOfSocialRules(List<TileNode> visibleArea, Edge nextStep)
    {
        List<TileNode> extractedTiles = new List<TileNode>();
        // The middle element of the row-major square is the agent's own tile, for example index 12
        // of 25.
        TileNode currentPos = visibleArea[visibleArea.Count / 2];
        PassableTileNode nextPos = nextStep._exit;
        if (currentPos._position.x == nextPos._position.x && currentPos._position.y == nextPos._position.y - 1)
        {
            List<int> tilesOrderedUp = new List<int>
            {
                12, 17, 16, 11, 6, 7, 8, 13, 18, 22, 21, 20, 15, 10, 5, 0, 1, 2,
                3, 4, 9, 14, 19, 24, 23
            };
    
            foreach (int node in tilesOrderedUp)
            {
                extractedTiles.Add(visibleArea[node]);
            }
        }
        else if (currentPos._position.x == nextPos._position.x && currentPos._position.y == nextPos._position.y + 1)
        {
            List<int> tilesOrderedDown = new List<int>
            {
                12, 7, 8, 13, 18, 17, 16, 11, 6, 2, 3, 4, 9, 14, 19, 24, 23, 22,
                21, 20, 15, 10, 5, 0, 1

            };
            foreach (int node in tilesOrderedDown)
            {
                extractedTiles.Add(visibleArea[node]);
            }
        }
        else if (currentPos._position.x == nextPos._position.x - 1 && currentPos._position.y == nextPos._position.y)
        {
            //Left
            List<int> tilesOrderedLeft = new List<int>
            {
                12, 13, 18, 17, 16, 11, 6, 7, 8, 14, 19, 24, 23, 22, 21, 20, 15, 10,
                5, 0, 1, 2, 3, 4, 9
            };
            foreach (int node in tilesOrderedLeft)
            {
                extractedTiles.Add(visibleArea[node]);
            }
        }
        else if (currentPos._position.x == nextPos._position.x + 1 && currentPos._position.y == nextPos._position.y)
        {
            //Right
            List<int> tilesOrderedRight = new List<int>
            {
                12, 11, 6, 7, 8, 13, 18, 17, 16, 10, 5, 0, 1, 2, 3, 4, 9, 14,
                19, 24, 23, 22, 21, 20, 15
            };
            foreach (int node in tilesOrderedRight)
            {
                extractedTiles.Add(visibleArea[node]);
            }

        }
        
        return extractedTiles;
    }

    /// <summary>
    /// Walks SocialLaws._socialRules in order and acts on the first law whose every rule holds
    /// against the reordered area, so list order sets priority. Area entries are null for off-grid
    /// tiles. Returns true whenever a law fired, even if its order left nextEdge null.
    /// </summary>
    private bool applySocialRules(List<TileNode> area, Agent agent)
    {
        int socialRuleNumber = 0;
        if (area.Count == 0)
        {
            return false;
        }
        foreach (SocialLaws.SocialLaw socialLaw in SocialLaws._socialRules)
        {
            bool match = true;

            foreach (SocialLaws.SocialLaw.Rule rule in socialLaw.rules)
            {
                switch (rule.state)
                { 
                    case SocialLaws.SocialLaw.State.Agent:
                        // Needs a passable tile holding at least one agent; obstacles and off-grid
                        // tiles fail.
                        match &= area[rule.position] is PassableTileNode passable1 ? passable1._presentAgents.Count > 0 : false;
                        break;
                    case SocialLaws.SocialLaw.State.Obstacle:
                        // An off-grid (null) tile counts as an obstacle.
                        match &= area[rule.position] is ObstacleTileNode || area[rule.position] == null;
                        break;
                    case SocialLaws.SocialLaw.State.NotAgent:
                        // Only an occupied passable tile fails; obstacles and null leave match
                        // unchanged, so they satisfy this rule.
                        match &= area[rule.position] is PassableTileNode passable2 ? passable2._presentAgents.Count == 0 : match;
                        break;
                    case SocialLaws.SocialLaw.State.Passable:
                        match &= area[rule.position] is PassableTileNode;
                        break;
                    default:
                        // An unrecognised rule state ends the whole search with no law applied.
                        return false;
                }

            }
            if (match)
            {
                switch (socialLaw.getOrder())
                {
                    case SocialLaws.SocialLaw.Order.Stay:
                        nextEdge = null;
                        break;
                    case SocialLaws.SocialLaw.Order.Forward:
                        // Only an off-grid target is rejected here. An obstacle target has no
                        // matching edge, so nextEdge stays null and the agent stays.
                        if (area[1] == null)
                        {
                            Debug.Log($"Invalid Social Rules number {socialRuleNumber + 1}. Obstacle prevents agent from going forward.");
                            break;
                        }
                        // Assumes the agent's own tile is passable and picks, from its edges, the
                        // one leading to the target tile.
                        foreach (Edge edge in ((PassableTileNode)area[0])._edges)
                        {
                            if (edge._exit == area[1])
                                nextEdge = edge;
                        }
                        break;
                    case SocialLaws.SocialLaw.Order.Back:
                        if (area[5] == null)
                        {
                            Debug.Log($"Invalid Social Rules number {socialRuleNumber + 1}. Obstacle prevents agent from going back.");
                            break;
                        }
                        foreach (Edge edge in ((PassableTileNode)area[0])._edges)  
                        {
                            if (edge._exit == area[5])
                                nextEdge = edge;
                        }
                        break;
                    case SocialLaws.SocialLaw.Order.Right:
                        if (area[3] == null)
                        {
                            Debug.Log($"Invalid Social Rules number {socialRuleNumber + 1}. Obstacle prevents agent from going right.");
                            break;
                        }
                        foreach (Edge edge in ((PassableTileNode)area[0])._edges)
                        {
                            if (edge._exit == area[3])
                                nextEdge = edge;
                        }
                        break;
                    case SocialLaws.SocialLaw.Order.Left:
                        if (area[7] == null)
                        {
                            Debug.Log($"Invalid Social Rules number {socialRuleNumber + 1}. Obstacle prevents agent from going left.");
                            break;
                        }
                        foreach (Edge edge in ((PassableTileNode)area[0])._edges)
                        {
                            if (edge._exit == area[7])
                                nextEdge = edge;
                        }
                        break;
                    default:
                        nextEdge = null;
                        break;
                }
                Debug.Log($"SL T{agent._steps:000} A{agent._id:00} N{socialRuleNumber + 1:00} " +
                    $"P[{((PassableTileNode)area[0])._position.x},{((PassableTileNode)area[0])._position.y}]");
                // Law numbers in logs and stats are 1-based: the first law in the list is reported
                // as 1.
                SocialLaws._socialRulesStat.Add(new SocialLaws.SocialLawStat(socialRuleNumber + 1, agent._steps, (PassableTileNode)area[0]));
                return true;
            }
            socialRuleNumber++;
        }
        return false;
    }
}
