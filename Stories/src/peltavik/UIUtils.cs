/*
 * Converts a RectTransform into a screen rectangle whose origin is the top left with y growing
 * downward, and also returns the screen size used for normalizing. Camera and world-space canvases
 * project two world corners through the canvas camera. Overlay canvases derive the rectangle from
 * position, pivot and lossy scale.
 */
using UnityEngine;

namespace peltavik
{
    internal static class UIUtils
    {
        internal static Rect GetScreenSpaceRect(RectTransform Transform, out float ScreenWidth, out float ScreenHeight)
        {
            // Needs a Canvas among the parents and, in the camera modes, a non-null worldCamera.
            Canvas Canv = Transform.GetComponentInParent<Canvas>();
            if (Canv.renderMode == RenderMode.ScreenSpaceCamera || Canv.renderMode == RenderMode.WorldSpace)
            {
                Camera Cam = Canv.worldCamera;
                ScreenWidth = Cam.pixelWidth;
                ScreenHeight = Cam.pixelHeight;
                Vector3[] Corners = new Vector3[4];
                Vector3[] Points = new Vector3[2];
                Transform.GetWorldCorners(Corners);
                // GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right,
                // so these are the top-left and bottom-right.
                Points[0] = RectTransformUtility.WorldToScreenPoint(Cam, Corners[1]);
                Points[1] = RectTransformUtility.WorldToScreenPoint(Cam, Corners[3]);
                // Flip y-coordinate, own coordinate system has 0,0 on the top-left.
                Points[0].y = Cam.pixelHeight - Points[0].y;
                Points[1].y = Cam.pixelHeight - Points[1].y;
                // After the flip the top-left has the smaller y, e.g. with height 1000, y values
                // 800 and 600 become 200 and 400, giving a height of 200.
                return new Rect(Points[0], Points[1] - Points[0]);
            }
            else
            {
                Rect TransformSpaceRect = Transform.rect;
                Vector2 WorldSpaceSize = Vector2.Scale(TransformSpaceRect.size, Transform.lossyScale);
                Vector2 TransformLeftTop;
                TransformLeftTop.x = Transform.position.x - Transform.pivot.x * WorldSpaceSize.x;
                // E.g. Screen.height 1920, position.y 1000, pivot.y 0.5 and height 200 give 1920 -
                // 1000 - 100 = 820.
                TransformLeftTop.y = Screen.height - Transform.position.y - (1.0f - Transform.pivot.y) * WorldSpaceSize.y;
                ScreenWidth = Screen.width;
                ScreenHeight = Screen.height;
                return new Rect(TransformLeftTop, WorldSpaceSize);
            }
        }
    }
}
