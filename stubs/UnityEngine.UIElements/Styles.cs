// Stand-in for UnityEngine.UIElements (UI Toolkit): an element's inline style and its value types.
// The style keeps what is set; there is no layout or drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle
    {
        Flex,
        None
    }

    public enum Visibility
    {
        Visible,
        Hidden
    }

    public enum Position
    {
        Relative,
        Absolute
    }

    public enum LengthUnit
    {
        Pixel,
        Percent
    }

    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength top { get; set; }
        StyleLength bottom { get; set; }
        StyleLength left { get; set; }
        StyleLength right { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength paddingTop { get; set; }
        StyleLength paddingBottom { get; set; }
        StyleLength paddingLeft { get; set; }
        StyleLength paddingRight { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleLength borderBottomLeftRadius { get; set; }
        StyleLength borderBottomRightRadius { get; set; }
        StyleColor borderTopColor { get; set; }
        StyleColor borderBottomColor { get; set; }
        StyleColor borderLeftColor { get; set; }
        StyleColor borderRightColor { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleEnum<ScaleMode> unityBackgroundScaleMode { get; set; }
        StyleFloat opacity { get; set; }
        StyleTranslate translate { get; set; }
        StyleList<StylePropertyName> transitionProperty { get; set; }
        StyleList<TimeValue> transitionDuration { get; set; }
    }

    /// <summary>
    /// Properties that are never set read back as the fixed values given here: Auto lengths,
    /// opacity 1, a white tint, and default structs for the rest. In Unity, an unset inline
    /// property reads back with keyword Null, and computed values come from resolvedStyle.
    /// </summary>
    internal class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleEnum<Visibility> visibility { get; set; }
        public StyleEnum<Position> position { get; set; }
        public StyleLength width { get; set; } = Length.Auto();
        public StyleLength height { get; set; } = Length.Auto();
        public StyleLength top { get; set; } = Length.Auto();
        public StyleLength bottom { get; set; } = Length.Auto();
        public StyleLength left { get; set; } = Length.Auto();
        public StyleLength right { get; set; } = Length.Auto();
        public StyleLength marginTop { get; set; }
        public StyleLength marginBottom { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength marginRight { get; set; }
        public StyleLength paddingTop { get; set; }
        public StyleLength paddingBottom { get; set; }
        public StyleLength paddingLeft { get; set; }
        public StyleLength paddingRight { get; set; }
        public StyleLength borderTopLeftRadius { get; set; }
        public StyleLength borderTopRightRadius { get; set; }
        public StyleLength borderBottomLeftRadius { get; set; }
        public StyleLength borderBottomRightRadius { get; set; }
        public StyleColor borderTopColor { get; set; }
        public StyleColor borderBottomColor { get; set; }
        public StyleColor borderLeftColor { get; set; }
        public StyleColor borderRightColor { get; set; }
        public StyleColor backgroundColor { get; set; }
        public StyleColor unityBackgroundImageTintColor { get; set; } = Color.white;
        public StyleBackground backgroundImage { get; set; }
        public StyleEnum<ScaleMode> unityBackgroundScaleMode { get; set; }
        public StyleFloat opacity { get; set; } = 1f;
        public StyleTranslate translate { get; set; }
        public StyleList<StylePropertyName> transitionProperty { get; set; }
        public StyleList<TimeValue> transitionDuration { get; set; }
    }

    /// <summary>
    /// Holds only a value and compares on that alone. Unity's StyleEnum also carries a keyword, as
    /// do its other Style structs, which here have none.
    /// </summary>
    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value { get; set; }

        public StyleEnum(T v)
        {
            value = v;
        }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public bool Equals(StyleEnum<T> other) => EqualityComparer<T>.Default.Equals(value, other.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
    }

    public struct StyleFloat
    {
        public float value { get; set; }

        public StyleFloat(float v)
        {
            value = v;
        }

        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
    }

    public struct Length
    {
        private bool m_Auto;

        public float value { get; set; }
        public LengthUnit unit { get; set; }

        public Length(float value, LengthUnit unit = LengthUnit.Pixel)
        {
            this.value = value;
            this.unit = unit;
            m_Auto = false;
        }

        /// <summary>
        /// Auto is kept only in a private flag with no getter, so from outside an Auto length looks
        /// like zero pixels. Unity's Length reports it through IsAuto().
        /// </summary>
        public static Length Auto() => new Length { m_Auto = true };
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
    }

    public struct StyleLength
    {
        public Length value { get; set; }

        public StyleLength(Length v)
        {
            value = v;
        }

        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
    }

    public struct StyleColor
    {
        public Color value { get; set; }

        public StyleColor(Color v)
        {
            value = v;
        }

        public static implicit operator StyleColor(Color v) => new StyleColor(v);
    }

    public struct Background
    {
        public Texture2D texture { get; set; }
        public Sprite sprite { get; set; }
    }

    public struct StyleBackground
    {
        public Background value { get; set; }

        public StyleBackground(Sprite v)
        {
            value = new Background { sprite = v };
        }

        public StyleBackground(Texture2D v)
        {
            value = new Background { texture = v };
        }

        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
    }

    public struct Translate
    {
        public Length x { get; set; }
        public Length y { get; set; }
        public float z { get; set; }

        public Translate(Length x, Length y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct StyleTranslate
    {
        public Translate value { get; set; }

        public StyleTranslate(Translate v)
        {
            value = v;
        }

        public static implicit operator StyleTranslate(Translate v) => new StyleTranslate(v);
    }

    /// <summary>
    /// Has no unit. Unity's TimeValue also carries a TimeUnit of seconds or milliseconds, with
    /// seconds as the default.
    /// </summary>
    public struct TimeValue
    {
        public float value { get; set; }

        public TimeValue(float value)
        {
            this.value = value;
        }

        public static implicit operator TimeValue(float value) => new TimeValue(value);
    }

    public struct StylePropertyName
    {
        private readonly string m_Name;

        public StylePropertyName(string name)
        {
            m_Name = name;
        }

        public static implicit operator StylePropertyName(string name) => new StylePropertyName(name);
    }

    public struct StyleList<T>
    {
        public List<T> value { get; set; }

        public StyleList(List<T> v)
        {
            value = v;
        }

        public static implicit operator StyleList<T>(List<T> v) => new StyleList<T>(v);
    }
}
