/*
 * Only on macOS players, at Start, sets the main camera's aspect to the target ratio. When Stretch
 * is off, it also letterboxes or pillarboxes the camera viewport so the target shape fits the
 * window. The file also defines two event classes: one carrying the room loading manager, and one
 * carrying the offset and the newly centered room.
 */
using UnityEngine;

public class ResolutionFixer : MonoBehaviour
{
    public Vector2 TargetAspectRatio;
    public bool Stretch = true;

    private void Start()
    {
        if (Application.platform != RuntimePlatform.OSXPlayer)
        {
            return;
        }

        float targetAspect = TargetAspectRatio.x / TargetAspectRatio.y;
        // The window's height is measured in units where the target width is TargetAspectRatio.x.
        // Example: a 16:9 target on a 1600x1200 window gives 1200/1600*16 = 12, which is taller
        // than 9.
        float windowAspect = (float)Screen.height / (float)Screen.width * TargetAspectRatio.x;

        if (!Stretch && !Mathf.Approximately(windowAspect, TargetAspectRatio.y))
        {
            if (windowAspect > TargetAspectRatio.y)
            {
                // The 1600x1200 example gives a scaleHeight of 9/12 = 0.75. The viewport then
                // starts at y = 0.125 and covers the middle 75% of the height.
                float scaleHeight = TargetAspectRatio.y / windowAspect;
                Camera.main.rect = new Rect(0, (1f - scaleHeight) / 2f, 1.0f, scaleHeight);
            }
            else
            {
                // The window is wider than the target, so the viewport is narrowed horizontally
                // and centered, leaving bars at the sides.
                float correctedScreenAspect = ((float)Screen.width / (float)Screen.height) * TargetAspectRatio.y;
                float scaleWidth = TargetAspectRatio.x / correctedScreenAspect;
                Camera.main.rect = new Rect((1f - scaleWidth) / 2f, 0, scaleWidth, 1.0f);
            }
        }

        Camera.main.aspect = targetAspect;
    }
}

/// <summary>
/// Raised under the name "ROOM_SWITCH" and carries the loading manager that performs the switch.
/// </summary>
public class RoomTransitionEvent : EventNotifier.Event
{
    public const string NAME = "ROOM_SWITCH";
    public RoomLoadingManager LoadingManager;

    public RoomTransitionEvent(RoomLoadingManager loadingManager)
    {
        Name = NAME;
        LoadingManager = loadingManager;
    }
}

/// <summary>
/// Raised under the name "POST_ROOM_SWITCH" with the X and Y offsets and the room that is now
/// centered.
/// </summary>
public class PostRoomTransitionEvent : EventNotifier.Event
{
    public const string NAME = "POST_ROOM_SWITCH";
    public float OffsetX;
    public float OffsetY;
    public WorldInfo.LevelQuad CenteredRoom;

    public PostRoomTransitionEvent(float offsetX, float offsetY, WorldInfo.LevelQuad centeredRoom)
    {
        Name = NAME;
        OffsetX = offsetX;
        OffsetY = offsetY;
        CenteredRoom = centeredRoom;
    }
}
