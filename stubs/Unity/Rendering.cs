// Stand-in for Unity's renderer and sound: nothing is drawn; the parts hold what they are given, and a sound
// that plays prints its clip's name.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = new Vector3(size.x / 2, size.y / 2, size.z / 2);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        /// <summary>Every sprite is drawn two units wide and high, centred on its position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, new Vector3(2, 2)); } }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { }
    }

    public class ParticleSystem : Component
    {
        Vector3 box;

        public void Play() { }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>Writes back to its particle system, as Unity's modules do.</summary>
        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Vector3 box { get { return system.box; } set { system.box = value; } }
        }
    }

    public class LineRenderer : Component
    {
        public void SetPosition(int index, Vector3 position) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute) Console.WriteLine("sound: " + clip.name + (pitch != 1 ? " at pitch " + pitch.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) : string.Empty));
        }
    }
}
