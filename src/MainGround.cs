/*
 * Ground that stretches its two-point edge collider across the camera's full width and reports the
 * ground's world height and horizontal extent from that collider.
 */
using UnityEngine;
using Screen = UnityEngine.Device.Screen;

public class MainGround : Ground {
    private int prevWidth;
    private int prevHeight;
    private float m_Size;

    /// <summary>
    /// Sets the first point's x to the viewport's bottom-left and the second point's x to the
    /// bottom-right in world space, keeping each point's y. The collider needs at least two points
    /// and is left with exactly two. Also records the current screen size and orthographic size.
    /// </summary>
    protected virtual void UpdateEdgeColliderToCameraEdges(Camera camera) {
        prevWidth = Screen.width;
        prevHeight = Screen.height;

        m_Size = camera.orthographicSize;

        var bottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
        var bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.nearClipPlane));

        var fromLeftBottom = new Vector2(bottomLeft.x, groundEdgeCollider.points[0].y);
        var toRightBottom = new Vector2(bottomRight.x, groundEdgeCollider.points[1].y);

        groundEdgeCollider.points = new Vector2[] { fromLeftBottom, toRightBottom };
    }

    public float GetGroundHeight() {
        // Example: transform y 1, first point y -2 and CurrentScale 0.5 give 1 + (-2 × 0.5) = 0.
        return transform.position.y + groundEdgeCollider.points[0].y * GameObjectScaleControl.CurrentScale;
    }

    public Vector2 GetGroundXRange() {
        return new Vector2(transform.position.x + groundEdgeCollider.points[0].x, transform.position.x + groundEdgeCollider.points[1].x);
    }
}
