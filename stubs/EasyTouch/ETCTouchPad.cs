// Stand-in for the EasyTouch Controls package's touch pad. While activated, a mouse press inside its
// screen area sends its touch start event and the release its touch up event; a horizontal drag
// while held turns its axis target about Y, as the pad's axis does in the scene.
using System;
using UnityEngine;

public class ETCTouchPad : MonoBehaviour
{
    public bool activated = true;
    internal Rect area;
    internal Action onTouchStart, onTouchUp;
    internal Transform axisTarget;
    internal float degreesPerPixel = 0.2f;
    bool pressed;
    float lastX;

    void Update()
    {
        Vector3 mouse = Input.mousePosition;
        if (!activated)
        {
            pressed = false;
            return;
        }
        if (Input.GetMouseButtonDown(0) && mouse.x >= area.x && mouse.x <= area.x + area.width && mouse.y >= area.y && mouse.y <= area.y + area.height)
        {
            pressed = true;
            lastX = mouse.x;
            onTouchStart();
        }
        else if (pressed && Input.GetMouseButton(0) && axisTarget != null)
        {
            Vector3 angles = axisTarget.localEulerAngles;
            axisTarget.localEulerAngles = new Vector3(angles.x, angles.y + (mouse.x - lastX) * degreesPerPixel, angles.z);
            lastX = mouse.x;
        }
        if (pressed && Input.GetMouseButtonUp(0))
        {
            pressed = false;
            onTouchUp();
        }
    }
}
