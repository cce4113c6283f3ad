/*
 * Slider callback that shows the chosen agent count with singular or plural wording and publishes
 * it through a static property; Start resets it to 20.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentCountSliderText : MonoBehaviour
{
    public static int agentCount { get; private set; } = 20;

    private Text agentCountText;

    private void Start()
    {
        agentCountText = GetComponent<Text>();
        agentCount = 20;
    }

    public void textUpdate(float value)
    {
        // The value is truncated to int, so 1.0 reads "1 agent".
        if ((int)value == 1)
            agentCountText.text = value.ToString() + " agent";
        else
            agentCountText.text = value.ToString() + " agents";

        agentCount = (int)value;
    }
}
