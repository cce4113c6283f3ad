using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// This script generates the grid and manages the initialization of tiles and agents
public class GridManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between simulation steps while running.
    /// </summary>
    private float period = 0.25f;


    [SerializeField] private PassableTileSquare _passableSquare; // a prefab of a passable tile
    [SerializeField] private ObstacleTileSquare _obstacleSquare; // a prefab of an obstacle tile
    [SerializeField] private AgentManager _agentManager; // an instance of the AgentManager
    [SerializeField] private Transform _transform; // camera
    [SerializeField] private Camera _cam;
    [SerializeField] private GridTimer _gridTimer;
    [SerializeField] private AgentCountField _gridAgentCountField;

    /// <summary>
    /// Keys are map column and row, not world positions; tiles sit at world (x, -y).
    /// </summary>
    private Dictionary<Vector2, TileNode> _tiles = new Dictionary<Vector2, TileNode>(); // a dictionary holding all generated tile nodes and their positions
    private Dictionary<Vector2, PassableTileNode> _passableTiles = new Dictionary<Vector2, PassableTileNode>(); // a dictionary holding all generated passable tile nodes and their positions

    private int _width; // width of the grid (and the number of columns in the grid)
    private int _height; // height of the grid (and the number of rows in the grid)
    private float nextActionTime;

    // Command Line Parameters    
    private string defaultMapName = "maze-32-32-2.map";
    private string defaultScenarioName = "mapf-scen-even/maze-32-32-2-even-1.scen";
    private string defaultOutputFileName = "Assets/Resources/mapf-output/output.txt";
    private int defaultAgentsCount = 20;
    private int defaultAgentVisibilityRange = 2;
    private string _mapName; // map file name
    private string _scenarioName; // sceanrio file name
    private string _outputFileName; // output file name
    private string _pathsFileName; // paths file name
    private string _socialRulesFileName; // social rules file name
    private int _agentCount; // a number of agents to be tested
    private int _agentVisibilityRange;
    private bool _paused;
    private bool _finished;

    private List<AgentCollision> _collisionList = new List<AgentCollision>();
    private SocialLaws _socialRules = new SocialLaws();

    private int _finishedAgentsCount = 0;

    #region Interfaces

    // Additional class methods and functions

    // Gets tile node located at a given screen position
    public TileNode GetTileAtPosition(Vector2 pos)
    {
        if (_tiles.TryGetValue(pos, out var tile))
        {
            return tile;
        }

        return null;
    }

    // Gets passable tile node located at a given screen position
    public PassableTileNode GetPassableTileAtPosition(Vector3 pos)
    {
        if (_passableTiles.TryGetValue(pos, out var tile))
        {
            return tile;
        }

        return null;
    }

    /// <summary>
    /// Returns (2r + 1)² tiles row by row, y outer and x inner, with null for off-grid positions.
    /// The own tile is at Count / 2; for r = 2 that is index 12 of 25, and (x, y + 1) is index 17.
    /// </summary>
    public List<TileNode> GetVisibleTilesAtPosition(Vector3 pos, int visibilityRange)
    {
        List<TileNode> visibleArea = new List<TileNode>();
        for (int y = (int)pos.y - visibilityRange; y <= (int)pos.y + visibilityRange; y++)
        {
            for (int x = (int)pos.x - visibilityRange; x <= (int)pos.x + visibilityRange; x++)
            {
                visibleArea.Add(GetTileAtPosition(new Vector2(x, y)));
            }
        }
        return visibleArea;
    }

    #endregion

    #region Helper Methods

    // Methods used within the class

    // called on the first frame of the scene
    void Start()
    {

        // Command-line values are read first, then overwritten by the menu settings; the agent
        // count always comes from the slider.
        ParseCommandLineArguments();
        processManualSettings();

        // Tiles and edges must exist before agents are placed and plan paths on them.
        GenerateGrid();
        _agentManager.GenerateAgents(this, _agentCount, _scenarioName, _agentVisibilityRange, _pathsFileName);

        if(_socialRulesFileName != null)
        {
            _socialRules.readSocialLaw(_socialRulesFileName);
        }
        CreateTimer(CalculateTextSizeForGridAdditions(_width, _height));
        CreateAgentCountField(CalculateTextSizeForGridAdditions(_width, _height), _agentCount);
        // The first step runs two seconds after the scene starts.
        nextActionTime = Time.time + 2f;
    }

    // called on each frame
    void Update()
    {
        if (Time.time > nextActionTime)
        {
            DoUpdate();
            // Adding the period, rather than resetting from Time.time, keeps a fixed cadence; at
            // most one step runs per frame.
            nextActionTime += period;
        }

        if(Input.GetKey(KeyCode.Escape))
            Application.Quit();
        
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (_paused)
            {
                _paused = false;
                // Resuming waits half a second before the next step.
                nextActionTime = Time.time + 0.5f;
            }
            else
            {
                _paused = true;
                // MaxValue keeps the timer from firing while paused.
                nextActionTime = float.MaxValue;
            }
        }
        // Single steps are only taken while paused, so they never overlap the timed ones.
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (_paused)
            {
                DoUpdate();
            }
        }
        if(Input.GetKeyDown(KeyCode.R))
        {
	        // Reloading the scene restarts the run; FileManager's static paths are kept.
	        SceneManager.LoadScene(0);
        }
    }

    private void DoUpdate()
    {
        // Once the results are written, a resume or a single step does nothing more.
        if (_finished) { return; }
        // True once the run is over; results are written and the timer is stopped.
        if (_agentManager.UpdateAgents())
        {
            _agentManager.PrintResults(_outputFileName, _collisionList);
            nextActionTime = Single.MaxValue;
            _finished = true;
        }
        else
        {
            _gridTimer.UpdateTime();
            // The label is only refreshed when the finished count changes.
            if (_agentManager._finishedAgentsCount != _finishedAgentsCount)
            {
                _finishedAgentsCount = _agentManager._finishedAgentsCount;
                _gridAgentCountField.UpdateText(_finishedAgentsCount);
            }
            CheckForCollisions();
        }
    }

    // Generates grid based on the provided scenario
    private void GenerateGrid()
    {
        MapReader mapReader = new MapReader();
        // A map picked in the menu wins over the command-line name. A failed read returns before
        // any tile is made.
        if (FileManager.mapFilePath != null && FileManager.mapFilePath != "")
        {
            if (!mapReader.readBenchmarkMap(FileManager.mapFilePath))
                return;
        }
        else
        {
            if (!mapReader.readBenchmarkMap("Assets/Resources/mapf-map/" + _mapName))
                return;
        }

        _width = mapReader._width;
        _height = mapReader._height;

        CreateTiles(_width, _height, mapReader._map);

        // Create edges between neighbour tiles
        CreateEdges(_passableTiles);

        // Set the camera position and size according to the grid size
        SetCameraPosition(_transform, _width, _height);
        SetCameraSize(_cam, _width, _height);
    }

    private void CreateTiles(int width, int height, List<List<char>> map)
    {
        // Iterate over the passable tiles and create prefabs for each from the map
        for (var x = 0; x < _width; x++)
        {
            for (var y = 0; y < _height; y++)
            {
                // Rows are indexed by y, so the map is read as map[row][column].
                if (map[y][x] == '.' || map[y][x] == 'S')
                {
                    // Determines if a passable tile is offset
                    var isOffset = (x % 2 == 0 && y % 2 != 0) || (x % 2 != 0 && y % 2 == 0);
                    // Passable tiles where x + y is odd get the offset colour, giving a
                    // checkerboard.
                    CreatePassableTile(x, y, isOffset);
                }
                else // map[x,y] == '@' || map[x,y] == 'W' || map[x,y] == 'T'
                {
                    // Only '@', 'W' and 'T' reach here, because MapReader rejects every other
                    // char.
                    CreateObstacleTile(x, y);
                }
            }
        }
    }

    private void CreatePassableTile(int x, int y, bool isOffset)
    {
        var spawnedTile = Instantiate(_passableSquare, new Vector3(x, -y), Quaternion.identity);
        spawnedTile.name = $"Tile {x} {y}";

        spawnedTile.Init(isOffset);

        PassableTileNode newTileNode = new PassableTileNode(spawnedTile, new Vector2(x, y), this);
        // Passable tiles go in both dictionaries; obstacles only in _tiles.
        _passableTiles[new Vector2(x, y)] = newTileNode;
        _tiles[new Vector2(x, y)] = newTileNode;
    }

    private void CreateObstacleTile(int x, int y)
    {
        var spawnedTile = Instantiate(_obstacleSquare, new Vector3(x, -y), Quaternion.identity);
        spawnedTile.name = $"Tile {x} {y}";

        spawnedTile.Init();

        ObstacleTileNode newTileNode = new ObstacleTileNode(spawnedTile, new Vector2(x, y), this);
        _tiles[new Vector2(x, y)] = newTileNode;
    }

    private void CreateEdges(Dictionary<Vector2, PassableTileNode> passableTiles)
    {
        // Runs after every tile exists, so each tile can find all its neighbours.
        foreach ((Vector2 key, PassableTileNode value) in passableTiles)
        {
            value.FindNeighbours();
        }
    }

    private void SetCameraPosition(Transform cameraTransform, int width, int height)
    {
        // Centres the camera on the grid: a 32 x 32 map gives (15.5, -15.5). z = -10 keeps the
        // camera in front of the tiles.
        cameraTransform.transform.position = new Vector3(width / 2f - 0.5f, -(height / 2f - 0.5f), -10);
    }

    private void SetCameraSize(Camera cam, int width, int height)
    {
        // Orthographic size is always half the height of the camera view, so we need to set it in proportion to the grid size
        if (width / 16 > height / 9)
        {
            // Integer division makes the aspect test coarse. For 160 x 32, 10 > 3, so size is 160
            // / 2 / 16 * 9 * 1.2 = 54; the 1.2 leaves a 20% margin.
            cam.orthographicSize = width / 2f / 16 * 9 *1.2f;
        }
        else
        {
            // For 32 x 32, 2 > 3 is false, so size is 32 / 2 * 1.2 = 19.2.
            cam.orthographicSize = height / 2f *1.2f;
        }
    }

    private float CalculateTextSizeForGridAdditions(int width, int height)
    {
        // Scales with the larger grid side: 32 gives about 1.07.
        return (float)(Math.Max(width, height) / 30.0);
    }

    private void CreateTimer(float size)
    {
        // The serialized prefab reference is replaced by the instance, so later calls reach the
        // instance.
        _gridTimer = Instantiate(this._gridTimer, new Vector3(0f, 0f), Quaternion.identity);
        // One unit above row 0.
        _gridTimer.Initialize(new Vector3(0f, 1f, 0f), size);
    }

    private void CreateAgentCountField(float size, int agentCount) {
        _gridAgentCountField = Instantiate(this._gridAgentCountField, new Vector3(0f, 0f), Quaternion.identity);
        // One row below the last row, which sits at -(height - 1).
        _gridAgentCountField.Initialize(new Vector3(0f, -_height, 0f), size, agentCount);
    }

    /// <summary>
    /// Logs every tile holding more than one agent. Agents sharing a tile for several steps are
    /// logged once per step.
    /// </summary>
    void CheckForCollisions()
    {
        foreach (var (pos, node) in _passableTiles)
        {
            if (node._presentAgents.Count > 1)
            {
                // Copies the agent list so the record does not change as agents move on.
                _collisionList.Add(new AgentCollision(new List<Agent>(node._presentAgents), node));
                
                StringBuilder agents = new StringBuilder();
                foreach (Agent agent in node._presentAgents)
                {
                    agents.Append($"A{agent._id:00} ");
                }

                // The first agent's step count stands for the time.
                Debug.Log($"CL T{node._presentAgents[0]._steps:000} " +
                    $"{agents}" +
                    $"P[{node._position.x},{node._position.y}]");
            }
        }
    }

    private void ParseCommandLineArguments()
    {
        // Default values of parameters in case no parameters were provided
        _mapName = defaultMapName;
        _scenarioName = defaultScenarioName;
        _agentCount = defaultAgentsCount;
        _agentVisibilityRange = defaultAgentVisibilityRange;
        _outputFileName = defaultOutputFileName;

        // Try to read the parameters from the command line
        String[] args = System.Environment.GetCommandLineArgs();

        // Arguments without a known key, such as the executable path, are ignored; a repeated key
        // keeps its last value.
        for (int i = 0; i < args.Length; i++)
        {
            var param = "";

            if (args[i].StartsWith("map="))
            {
                param = args[i].Replace("map=", "");
                _mapName = param;
            }
            else if (args[i].StartsWith("scenario="))
            {
                param = args[i].Replace("scenario=", "");
                _scenarioName = param;
            }
            else if (args[i].StartsWith("agentCount="))
            {
                param = args[i].Replace("agentCount=", "");
                // TryParse writes 0 on failure, so a bad agentCount or visibilityRange becomes 0,
                // not the default.
                if (!Int32.TryParse(param, out _agentCount))
                {
                    Debug.Log("Invalid agentCount argument");
                }
            }
            else if (args[i].StartsWith("visibilityRange="))
            {
                param = args[i].Replace("visibilityRange=", "");
                if (!Int32.TryParse(param, out _agentVisibilityRange))
                {
                    Debug.Log("Invalid visibilityRange argument");
                }
            }
            else if (args[i].StartsWith("output="))
            {
                param = args[i].Replace("output=", "");
                _outputFileName = param;
            }
        }
    }

    private void processManualSettings()
    {
        _agentCount = AgentCountSliderText.agentCount;
        if (FileManager.outputFilePath != null && FileManager.outputFilePath != "")
        {
            _outputFileName = FileManager.outputFilePath;
        }
        // Null means there is no paths file, and null is passed on to agent generation.
        if (FileManager.pathsFilePath != null && FileManager.pathsFilePath != "")
        {
            _pathsFileName = FileManager.pathsFilePath;
        }
        else
        {
            _pathsFileName = null;
        }

        // Null makes Start skip reading a rules file.
        if(FileManager.socialRulesFilePath != null && FileManager.socialRulesFilePath != "")
        {
            _socialRulesFileName = FileManager.socialRulesFilePath;
        }
        else
        {
            _socialRulesFileName = null;
        }
            
    }
    
    #endregion
}
