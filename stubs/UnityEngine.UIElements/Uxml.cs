// Stand-in for UnityEngine.UIElements (UI Toolkit): UXML factories and traits, and VisualTreeAsset,
// which reads a UXML file (plain XML) and clones it into new elements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public interface IUxmlAttributes
    {
        bool TryGetAttributeValue(string attributeName, out string value);
    }

    public struct CreationContext
    {
    }

    /// <summary>
    /// Sets an element's fields from the attributes of its UXML tag.
    /// </summary>
    public abstract class UxmlTraits
    {
        public virtual void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
        {
        }
    }

    /// <summary>
    /// Names the traits that set up a UXML tag's element of its type.
    /// </summary>
    public class UxmlFactory<TCreatedType, TTraits>
        where TCreatedType : VisualElement, new()
        where TTraits : UxmlTraits, new()
    {
    }

    /// <summary>
    /// A UXML document: each tag names the VisualElement type to create (by full or simple type
    /// name, in any loaded assembly), with name, class and text attributes; Style and Template
    /// tags are skipped. Load one with FromFile or FromUxml.
    /// </summary>
    public class VisualTreeAsset : ScriptableObject
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        private XElement m_Root;

        public static VisualTreeAsset FromFile(string path)
        {
            VisualTreeAsset asset = FromUxml(File.ReadAllText(path));
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }

        public static VisualTreeAsset FromUxml(string uxml)
        {
            VisualTreeAsset asset = CreateInstance<VisualTreeAsset>();
            asset.m_Root = XElement.Parse(uxml);
            return asset;
        }

        public TemplateContainer CloneTree()
        {
            TemplateContainer container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }

        public void CloneTree(VisualElement target)
        {
            if (m_Root == null)
                return;
            foreach (XElement tag in m_Root.Elements())
                Create(tag, target);
        }

        private static void Create(XElement tag, VisualElement parent)
        {
            string localName = tag.Name.LocalName;
            if (localName == "Style" || localName == "Template")
                return;
            Type type = ResolveType(tag.Name.NamespaceName, localName);
            if (type == null)
            {
                Debug.LogError($"UXML: no VisualElement type for the tag '{localName}'");
                return;
            }
            VisualElement element = (VisualElement)Activator.CreateInstance(type);
            TraitsOf(type).Init(element, new Attributes(tag), default);
            parent.Add(element);
            foreach (XElement child in tag.Elements())
                Create(child, element);
        }

        private static Type ResolveType(string ns, string localName)
        {
            string fullName = string.IsNullOrEmpty(ns) ? localName : ns + "." + localName;
            if (s_Types.TryGetValue(fullName, out Type type))
                return type;
            Type[] candidates = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => typeof(VisualElement).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToArray();
            type = candidates.FirstOrDefault(t => t.FullName == fullName)
                ?? candidates.FirstOrDefault(t => t.Name == localName);
            if (type != null)
                s_Types[fullName] = type;
            return type;
        }

        /// <summary>
        /// The traits of the type's own UxmlFactory, else of the nearest base type's.
        /// </summary>
        private static UxmlTraits TraitsOf(Type type)
        {
            for (Type t = type; t != typeof(object); t = t.BaseType)
            {
                foreach (Type nested in t.GetNestedTypes())
                {
                    Type factory = nested.BaseType;
                    if (factory != null && factory.IsGenericType && factory.GetGenericTypeDefinition() == typeof(UxmlFactory<,>))
                        return (UxmlTraits)Activator.CreateInstance(factory.GetGenericArguments()[1]);
                }
            }
            return new VisualElement.UxmlTraits();
        }

        private class Attributes : IUxmlAttributes
        {
            private readonly XElement m_Tag;

            public Attributes(XElement tag)
            {
                m_Tag = tag;
            }

            public bool TryGetAttributeValue(string attributeName, out string value)
            {
                value = m_Tag.Attribute(attributeName)?.Value;
                return value != null;
            }
        }
    }
}
