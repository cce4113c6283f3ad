/*
 * Paints a passable tile in one of two colours; the caller chooses offset by cell parity, which
 * gives a checkerboard.
 */
using UnityEngine;

public class PassableTileSquare : MonoBehaviour
{
    public Color _baseColor, _offsetColor;
    public SpriteRenderer _spriteRenderer;

    public void Init(bool isOffset)
    {
        _spriteRenderer.color = isOffset ? _offsetColor : _baseColor;
    }
}
