/*
 * Sizes an orthographic camera so one native pixel is one world unit. With pixelsToUnits starting
 * at 1, orthographicSize equals half the native height, so 160 gives a view from y -80 to 80.
 */
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour {

    public Vector2 nativeResolution = new Vector2(240, 160);

    public static float pixelsToUnits = 1f;
    public static float scale = 1f;

	void Awake ()
    {
        var camera = GetComponent<Camera>();
        if (camera.orthographic) {
            // Scale is screen height over native height, e.g. 480 / 160 = 3.
            scale = Screen.height / nativeResolution.y;
            pixelsToUnits *= scale;
            camera.orthographicSize = (Screen.height / 2.0f) / pixelsToUnits;
        }
    }
}
