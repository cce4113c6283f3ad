/*
 * Shows the slider's delay probability and publishes it statically; Agent reads it only when
 * constructed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentDelayProbText : MonoBehaviour
{
    public static float agentDelayProb { get; private set; }

    private Text agentDelayProbText;

    private void Start()
    {
        agentDelayProbText = GetComponent<Text>();
    }

    public void textUpdate(float value)
    {
        agentDelayProbText.text = value.ToString();
        agentDelayProb = value;
    }
}
