/*
 * Lets the user pick the map, scenario, output, paths and social-rules files through native
 * open-file dialogs and keeps each chosen path in a static property. Static storage lets the paths
 * outlive this component, and GridManager reads them when it sets up a run, using its own defaults
 * when a path is null or empty. Each picker callback also writes the file name into a UI label, so
 * Start must have located the labels before any picker is used.
 */
using SFB;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class FileManager : MonoBehaviour
{

    /// <summary>
    /// Set only by the dialog callbacks below; null until the user picks a file.
    /// </summary>
    public static string mapFilePath { get; private set; }
    public static string scenarioFilePath { get; private set; }
    public static string outputFilePath { get; private set; }
    public static string pathsFilePath { get; private set; }
    public static string socialRulesFilePath { get; private set; }
    private Text mapFile;
    private Text scenarioFile;
    private Text outputFile;
    private Text pathsFile;
    private Text socialRulesFile;
                            
    // Start is called before the first frame update
    void Start()
    {
        // Labels are found by GameObject name; if one is missing, Find returns null and this line
        // throws.
        mapFile = GameObject.Find("SelectedMapFileText").GetComponent<Text>();
        scenarioFile = GameObject.Find("SelectedScenarioFileText").GetComponent<Text>();
        outputFile = GameObject.Find("SelectedOutputFileText").GetComponent<Text>();
        pathsFile = GameObject.Find("SelectedPathsFileText").GetComponent<Text>();
        socialRulesFile = GameObject.Find("SelectedSocialRulesFileText").GetComponent<Text>();
    }

    public void OpenMapFileExplorer()
    {
        // Single-file selection filtered to .map. A cancelled dialog returns no paths and leaves
        // the previous choice and its label untouched.
        StandaloneFileBrowser.OpenFilePanelAsync("Select map file (.map)", "", "map", false, (string[] paths) => {
            if (paths == null || paths.Length == 0)
                return;
            mapFilePath = paths[0];
            mapFile.text = "Selected file: " + System.IO.Path.GetFileName(mapFilePath);
        });
    }

    public void OpenScenarioFileExplorer()
    {
        // The other pickers share this cancel handling; only the filter, target property and label
        // differ.
        StandaloneFileBrowser.OpenFilePanelAsync("Select scenario file (.scen)", "", "scen", false, (string[] paths) => {
            if (paths == null || paths.Length == 0)
                return;
            scenarioFilePath = paths[0];
            scenarioFile.text = "Selected file: " + System.IO.Path.GetFileName(scenarioFilePath);
        });
    }
    
    public void OpenOutputFileExplorer()
    {
        StandaloneFileBrowser.OpenFilePanelAsync("Select output file (.txt)", "", "txt", false, (string[] paths) => {
            if (paths == null || paths.Length == 0)
                return;
            outputFilePath = paths[0];
            outputFile.text = "Selected file: " + System.IO.Path.GetFileName(outputFilePath);
        });
    }

    public void OpenPathsFileExplorer()
    {
        StandaloneFileBrowser.OpenFilePanelAsync("Select paths file (.txt)", "", "txt", false, (string[] paths) => {
            if (paths == null || paths.Length == 0)
                return;
            pathsFilePath = paths[0];
            pathsFile.text = "Selected file: " + System.IO.Path.GetFileName(pathsFilePath);
        });
    }
    
    public void OpenSocialRulesFileExplorer()
    {
        StandaloneFileBrowser.OpenFilePanelAsync("Select social rules file (.txt)", "", "txt", false, (string[] paths) => {
            if (paths == null || paths.Length == 0)
                return;
            socialRulesFilePath = paths[0];
            socialRulesFile.text = "Selected file: " + System.IO.Path.GetFileName(socialRulesFilePath);
        });
    }
}
