/*
 * Holds one agent's state on the grid and moves it one tick at a time. Each tick has two calls:
 * ChooseNextStep picks an edge, or a wait, from the visible tiles and the planned path. MakeStep
 * then carries it out, moving the agent between the tiles' _presentAgents lists and repositioning
 * its visuals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Agent
{
    private AgentCircle _body;
    private AgentNumberText _idText;
    private PathFinder _pathFinder = new PathFinder();
    private int _visibilityRange;
    private List<TileNode> _visibleArea;
    private TargetSquare _targetSquare;
    private CollisionAvoidanceSystem _collisionAvoidanceSystem = new CollisionAvoidanceSystem();
    /// <summary>
    /// Read once when the agent is constructed, so later changes to the static value do not reach
    /// existing agents.
    /// </summary>
    private float _delayProb = AgentDelayProbText.agentDelayProb;

    public bool _isActive = true;
    public PassableTileNode _target;
    public PassableTileNode _currentPosition;
    public Queue<Edge> _pathToTarget;
    public int _steps = 0;
    public int _id;

    public PassableTileNode _start;
    public Edge _nextStep;

    public Agent(AgentCircle body, PassableTileNode current, PassableTileNode target, TargetSquare targetSquare, AgentNumberText idText, int visibilityRange, int id)
    {
        _body = body;
        _target = target;
        _currentPosition = current;
        _visibilityRange = visibilityRange;
        _targetSquare = targetSquare;
        _id = id;
        _start = current;
        _idText = idText;
    }

    /// <summary>
    /// Returns false only when the agent is on its target, and then leaves _nextStep untouched;
    /// otherwise it sets _nextStep, where null means wait. A wait happens when a draw in [0, 1) is
    /// below _delayProb, so 0 never delays; with 0.25, a draw of 0.1 waits.
    /// </summary>
    public bool ChooseNextStep()
    {
        if (_currentPosition == _target) { return false; }

        _visibleArea = _currentPosition._grid.GetVisibleTilesAtPosition(_currentPosition._position, _visibilityRange);

        if (DelayGenerator.getRandom() < _delayProb)
        {
            _nextStep = null;
        }
        else
        {
            _nextStep = _collisionAvoidanceSystem.GetNextMovement(this, _currentPosition, _visibleArea, _pathToTarget);
        }
        

        return true;
    }

    public void MakeStep()
    {
        // A null step is a wait: position, tile lists and visuals all stay as they are.
        if (_nextStep == null) { return; }
        // Must happen before _currentPosition changes, or the agent would stay listed on the tile
        // it left.
        _currentPosition._presentAgents.Remove(this);
        _currentPosition = _nextStep._exit;
        _nextStep = null;
        _body.UpdatePosition(new Vector3(_currentPosition._position.x, _currentPosition._position.y));
        _idText.UpdatePosition(new Vector3(_currentPosition._position.x, _currentPosition._position.y));
        _currentPosition._presentAgents.Add(this);
    }

    public void FindPathToTarget()
    {
        _pathToTarget = _pathFinder.FindPathToTarget(_currentPosition, _target);
    }

    public void FindPathToTargetFrom(PassableTileNode pos)
    {
        _pathToTarget = _pathFinder.FindPathToTarget(pos, _target);
    }

    public void SetPathToTarget(Queue<Edge> path)
    {
        if (isFlawless(path))
        {
            _pathToTarget = path;

        }
        else
        {
            Debug.Log($"Wrong path in input file for agent {_id}, another path will be searched and used instead");
            FindPathToTarget();
        }

    }

    /// <summary>
    /// Hides the visuals without destroying them and takes the agent off its tile's occupancy list.
    /// </summary>
    public void Disappear()
    {
        _currentPosition._presentAgents.Remove(this);
        _body._spriteRenderer.enabled = false;
        _targetSquare._spriteRenderer.enabled = false;
        _idText.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Nulls are dropped first, so only the non-null edges must start at the current tile, chain
    /// exit to entry and end at the target; for current A and target C, the edges A→B, B→C pass.
    /// </summary>
    private bool isFlawless(Queue<Edge> path)
    {
        if (path == null)
        {
            return false;
        }
        List<Edge> list = path.ToArray().ToList();
        list.RemoveAll(x => x == null);

        if (list.Count == 0) { return false; }

        if (_currentPosition != list[0]._entry) { return false; }

        for (int i = 0; i < list.Count() - 1; i++)
        {
            if (list[i]._exit != list[i + 1]._entry) { return false; }
        }

        if (list[list.Count() - 1]._exit != _target) { return false; }

        return true;
    }
}

internal class DelayGenerator
{
    private static readonly System.Random random = new System.Random();
    public static float getRandom()
    {
        return (float)random.NextDouble();
    }
}
