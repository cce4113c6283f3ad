/*
 * Pans the main camera while the right mouse button is held, so the world point under the cursor
 * when the drag began stays under the cursor.
 */
using UnityEngine;

public class MoveCameraWithMouse : MonoBehaviour
{
    private Vector3 _origin;
    private Vector3 _difference;

    private bool drag = false;

    public void Update()
    {
        if (Input.GetMouseButton(1))
        {
            _difference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;
            if (drag == false)
            {
                drag = true;
                // Captured once per drag; each frame the camera is placed at this point minus the
                // cursor's offset from the camera.
                _origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }
        else
        {
            drag = false;
        }
        
        if (drag)
        {
            Camera.main.transform.position = _origin - _difference;
        }
    }
}
