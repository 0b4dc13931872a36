/*
 * Turns the left mouse button into per-frame press and release edges and records the cursor in
 * world coordinates. Game.Update calls Process once per frame.
 */
using UnityEngine;

public class HID
{
    public static bool HIDpressed
    {
        get;
        private set;
    }
    public static bool HIDdown
    {
        get;
        private set;
    }
    public static bool HIDreleased
    {
        get;
        private set;
    }

    public static void Reset()
    {
        HIDpressed = false;
        HIDdown = false;
        HIDreleased = false;
    }

    public static void Process()
    {
        bool cursordown = Input.GetMouseButton(0);
        cursorpos_map = Game.ScreenToMap(Input.mousePosition);

        // Both edges compare against the previous HIDdown before it is overwritten.
        HIDpressed = cursordown && !HIDdown;
        HIDreleased = !cursordown && HIDdown;
        HIDdown = cursordown;
    }

    public static Vector2 cursorpos_map;
}
