/*
 * Paints an obstacle tile's sprite with the colour set on the component.
 */
using UnityEngine;

public class ObstacleTileSquare : MonoBehaviour
{
    public Color _color;
    public SpriteRenderer _spriteRenderer;

    public void Init()
    {
        _spriteRenderer.color = _color;
    }
}
