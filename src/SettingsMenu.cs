/*
 * Menu handler whose start button loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField] GridManager gridManager;
    public void onStartButton()
    {
        SceneManager.LoadScene(1);
    }
}
