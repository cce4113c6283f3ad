/*
 * Draws a "Finished agents: n/total" label 60 pixels above the bottom-left of the screen on every
 * GUI pass. Initialize sets the total, and UpdateText sets n.
 */
using UnityEngine;

public class AgentCountField : MonoBehaviour
{
    private int _agentCount;
    private int _count;


    public void Initialize(Vector3 pos, float size, int count)
    {
        _agentCount = count;
        transform.position = pos;
    }

    public void UpdateText(int count)
    {
        _count = count;
    }

    private void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = 30;
        style.normal.textColor = Color.white;

        GUILayout.BeginArea(new Rect(20, Screen.height - 60, 500, 500));
        GUILayout.Label($"Finished agents: {_count}/{_agentCount}", style);
        GUILayout.EndArea();
    }
}
