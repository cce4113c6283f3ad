/*
 * Places the agent sprite in world space, negating grid y and zeroing z.
 */
using UnityEngine;

public class AgentCircle : MonoBehaviour
{
    public SpriteRenderer _spriteRenderer;

    public void UpdatePosition(Vector3 newPos)
    {
        transform.position = Vector3.Scale(newPos, new Vector3(1, -1, 0));
    }
}
