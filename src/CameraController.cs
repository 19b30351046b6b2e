/*
 * Moves the camera over the map with WASD or screen-edge panning and sets its height with the
 * scroll wheel, clamped to set bounds. Whenever a turn ends, it jumps to the new current player's
 * start position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float panSpeed = 20f;
    public float scrollSpeed = 2f;
    public float panBorderThickness = 10f;

    public float minY = 20f, maxY = 120f;
    public float minPanY, maxPanY;
    public float minPanX, maxPanX;
    private void Awake()
    {
        TurnManager.instance.OnTurnEnd.AddListener((int t) =>
        {
            GoToPos(TurnManager.GetPlayer().camStartPos);
        });
    }

    private void GoToPos(Vector3 pos)
    {
        transform.position = pos;
    }

    void Update()
    {
        var pos = transform.position;
        // Panning uses scaled delta time, so the camera stays still while the game is paused
        // between turns.
        if (Input.GetKey("w") || Input.mousePosition.y >= Screen.height - panBorderThickness)
        {
            pos.z += panSpeed * Time.deltaTime;
        }

        if (Input.GetKey("s") || Input.mousePosition.y <= panBorderThickness)
        {
            pos.z -= panSpeed * Time.deltaTime;
        }

        if (Input.GetKey("d") || Input.mousePosition.x >= Screen.width - panBorderThickness)
        {
            pos.x += panSpeed * Time.deltaTime;
        }

        if (Input.GetKey("a") || Input.mousePosition.x <= panBorderThickness)
        {
            pos.x -= panSpeed * Time.deltaTime;
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // Scrolling forward lowers the camera; a scroll of 0.1 at scrollSpeed 2 over a 0.02 s
        // frame moves it 0.4 units.
        pos.y -= scroll * scrollSpeed * 100f * Time.deltaTime;

        pos.x = Mathf.Clamp(pos.x, minPanX, maxPanX);
        // minPanY and maxPanY bound the z axis.
        pos.z = Mathf.Clamp(pos.z, minPanY, maxPanY);
        pos.y = Mathf.Clamp(pos.y, minY, maxY);
        transform.position = pos;
    }
}
