/*
 * Moves an agent's id label, negating y to match the agent sprite.
 */
using UnityEngine;

public class AgentNumberText : MonoBehaviour
{
    public void UpdatePosition(Vector3 newPos)
    {
        transform.position = Vector3.Scale(newPos, new Vector3(1, -1, 0));
    }
}
