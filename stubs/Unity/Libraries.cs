// Small working replacements for the asset-store libraries the game uses: BitStrap (Callback, Create),
// MovementEffects (Timing coroutines run by the engine stand-in's frames) and Mono.Xml's SmallXmlParser
// (handing on to System.Xml's XmlReader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace BitStrap
{
    public static class Callback
    {
        public static void Trigger(Action callback)
        {
            if (callback != null) callback();
        }

        public static void Trigger<A>(Action<A> callback, A a)
        {
            if (callback != null) callback(a);
        }

        public static void Trigger<A, B>(Action<A, B> callback, A a, B b)
        {
            if (callback != null) callback(a, b);
        }
    }

    public static class Create
    {
        public static GameObject Prefab(GameObject prefab, Transform parent)
        {
            return UnityEngine.Object.Instantiate(prefab, parent);
        }
    }
}

namespace MovementEffects
{
    /// <summary>
    /// Runs coroutines that yield the game time to resume at: WaitForSeconds(s) gives now + s, and 0 (or any time
    /// gone by) resumes on the next frame. A scene load ends them.
    /// </summary>
    public static class Timing
    {
        class Routine
        {
            public IEnumerator<float> body;
            public int frame;
        }

        static readonly List<Routine> routines = new List<Routine>();

        public static void RunCoroutine(IEnumerator<float> coroutine)
        {
            var r = new Routine { body = coroutine };
            if (Step(r)) routines.Add(r);
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        internal static void Resume()
        {
            foreach (var r in routines.ToArray())
                if (Engine.frameCount > r.frame && Time.time >= r.body.Current && !Step(r)) routines.Remove(r);
        }

        internal static void KillAll()
        {
            routines.Clear();
        }

        static bool Step(Routine r)
        {
            r.frame = Engine.frameCount;
            try
            {
                return r.body.MoveNext();
            }
            catch (Exception e)
            {
                Engine.Report(e);
                return false;
            }
        }
    }
}

namespace Mono.Xml
{
    public class SmallXmlParser
    {
        public interface IContentHandler
        {
            void OnStartParsing(SmallXmlParser parser);
            void OnEndParsing(SmallXmlParser parser);
            void OnStartElement(string name, IAttrList attrs);
            void OnEndElement(string name);
            void OnProcessingInstruction(string name, string text);
            void OnChars(string text);
            void OnIgnorableWhitespace(string text);
        }

        public interface IAttrList
        {
            int Length { get; }
            string GetName(int i);
            string GetValue(int i);
        }

        class AttrList : IAttrList
        {
            public readonly List<KeyValuePair<string, string>> attrs = new List<KeyValuePair<string, string>>();

            public int Length { get { return attrs.Count; } }
            public string GetName(int i) { return attrs[i].Key; }
            public string GetValue(int i) { return attrs[i].Value; }
        }

        public void Parse(TextReader input, IContentHandler handler)
        {
            handler.OnStartParsing(this);
            using (var reader = XmlReader.Create(input))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string name = reader.Name;
                            bool empty = reader.IsEmptyElement;
                            var attrs = new AttrList();
                            while (reader.MoveToNextAttribute()) attrs.attrs.Add(new KeyValuePair<string, string>(reader.Name, reader.Value));
                            handler.OnStartElement(name, attrs);
                            if (empty) handler.OnEndElement(name);
                            break;
                        case XmlNodeType.EndElement:
                            handler.OnEndElement(reader.Name);
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            handler.OnChars(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            handler.OnIgnorableWhitespace(reader.Value);
                            break;
                        case XmlNodeType.XmlDeclaration:
                        case XmlNodeType.ProcessingInstruction:
                            handler.OnProcessingInstruction(reader.Name, reader.Value);
                            break;
                    }
                }
            }
            handler.OnEndParsing(this);
        }
    }
}
