// Stand-in for Unity's input, camera and 2D physics: the example sets the mouse and keys frame by frame; the
// camera is orthographic; a raycast finds every circle collider that holds the point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        /// <summary>Set by the example: the button held down this frame, released this frame, the key pressed this frame.</summary>
        public static bool mouseButtonHeld, mouseButtonReleased;
        public static KeyCode keyPressed;

        /// <summary>A desktop has no touch screen.</summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        public static bool GetMouseButton(int button) { return button == 0 && mouseButtonHeld; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonReleased; }

        public static bool GetKeyDown(KeyCode key) { return key == keyPressed; }
    }

    public class Camera : Behaviour
    {
        // A 1080 x 1920 screen that shows 20 units from bottom to top, centred on the origin.
        const float Width = 1080, Height = 1920, PixelsPerUnit = Height / 20;

        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return new Vector3((p.x - Width / 2) / PixelsPerUnit, (p.y - Height / 2) / PixelsPerUnit);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            return new Vector3(p.x * PixelsPerUnit + Width / 2, p.y * PixelsPerUnit + Height / 2);
        }
    }

    public class CircleCollider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Transform transform;
    }

    public static class Physics2D
    {
        /// <summary>Every active, enabled circle collider whose world circle holds the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var go in Engine.objects)
            {
                foreach (var c in go.GetComponents<CircleCollider2D>())
                {
                    Vector3 p = c.transform.position;
                    float r = c.radius * c.transform.lossyScale.x;
                    if (c.isActiveAndEnabled && (p.x - origin.x) * (p.x - origin.x) + (p.y - origin.y) * (p.y - origin.y) <= r * r)
                        hits.Add(new RaycastHit2D { transform = c.transform });
                }
            }
            return hits.ToArray();
        }
    }
}
