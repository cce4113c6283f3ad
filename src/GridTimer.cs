/*
 * Counts simulation steps and draws the count as a white label in the top-left corner of the
 * screen.
 */
using UnityEngine;

public class GridTimer : MonoBehaviour
{
    private int _time; // counts how many steps we took
    
    public void Initialize(Vector3 pos, float size)
    {
        _time = 0;
        transform.position = pos;
    }

    public void UpdateTime()
    {
        // Called once for each simulated step that does not end the run.
        _time++;
    }

    void OnGUI()
    {
        GUIStyle myStyle = new GUIStyle();
        myStyle.fontSize = 30;
        myStyle.normal.textColor = Color.white;
        // A fixed pixel area, independent of the object's world position.
        GUILayout.BeginArea(new Rect(20, 20, 500, Screen.height));

        GUILayout.Label("Time: " + _time.ToString(), myStyle);
  
        GUILayout.EndArea();
    }
}
