// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): texts, images, buttons and scroll views hold
// what they are given; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }

        public void RemoveListener(Action call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Color color;
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>
        /// Only holds what is set; Unity's normalizedPosition property also scrolls the content.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}
