/*
 * Exposes a SpriteRenderer reference as a public field for other scripts.
 */
using UnityEngine;

public class TargetSquare : MonoBehaviour
{
    public SpriteRenderer _spriteRenderer;
}
