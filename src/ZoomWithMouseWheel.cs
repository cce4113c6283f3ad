/*
 * Zooms the main camera with the scroll wheel by changing its orthographic size or its field of
 * view; a scroll of 0.1 at speed 50 shrinks it by 5.
 */
using UnityEngine;

public class ZoomWithMouseWheel : MonoBehaviour
{
    private Camera _camera;

    [SerializeField] private float scrollSpeed = 50;
    
    public void Start()
    {
        _camera = Camera.main;
    }

    public void Update()
    {
        if (_camera.orthographic)
            _camera.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
        else
            _camera.fieldOfView -= Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
    }
}
