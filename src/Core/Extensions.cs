using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;

namespace Core
{
    /// <summary>
    /// Shared helpers for vectors, colours, collections and objects.
    /// </summary>
    public static class Extensions
    {
        #region Math
        /// <summary>
        /// True with the given chance, from 0 to 1.
        /// </summary>
        public static bool Roll01(float chance) => Random.Range(0f, 1f) < chance;

        public static Vector2 V2(this Vector3 v) => new Vector2(v.x, v.y);

        public static float DistanceTo(this Vector3 from, Vector3 to) => (to - from).magnitude;

        /// <summary>
        /// Unit direction on the plane from a position towards a point.
        /// </summary>
        public static Vector2 DirectionTo(this Vector3 from, Vector2 to) => (to - from.V2()).normalized;

        /// <summary>
        /// A random point within the radius around the center.
        /// </summary>
        public static Vector2 GetRandomPosition(this Vector2 center, float radius)
        {
            float angle = Random.Range(0f, 2f * MathF.PI);
            float distance = radius * MathF.Sqrt(Random.Range(0f, 1f));
            return center + new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * distance;
        }

        /// <summary>
        /// An offset local to the space, as a world position.
        /// </summary>
        public static Vector2 AsWorld(this Vector2 localOffset, Transform space) => space.TransformPoint(localOffset);

        public static Color SetAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        public static void SetAlpha(this Graphic graphic, float alpha) => graphic.color = graphic.color.SetAlpha(alpha);
        #endregion

        #region Collections
        public static void ForEach<T>(this T[] array, Action<T> action) => Array.ForEach(array, action);

        public static void Foreach<TKey, TValue>(this Dictionary<TKey, TValue> dict, Action<TKey, TValue> action)
        {
            foreach (var pair in dict)
            {
                action(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// A random element, or default when there is none.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> source)
        {
            var items = source as IList<T> ?? source.ToArray();
            return items.Count == 0 ? default : items[Random.Range(0, items.Count)];
        }

        /// <summary>
        /// A random element other than exclude, or default when there is none.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> source, T exclude)
            => source.Where(x => !EqualityComparer<T>.Default.Equals(x, exclude)).GetRandom();

        public static IEnumerable<T> Without<T>(this IEnumerable<T> source, IEnumerable<T> exclude) => source.Where(x => !exclude.Contains(x));

        public static bool ContainsAny(this string[] array, params string[] values) => values.Any(array.Contains);

        public static bool ContainsAll(this string[] array, params string[] values) => values.All(array.Contains);

        /// <summary>
        /// The candidate closest to from, skipping destroyed ones; null when there is none.
        /// </summary>
        public static T GetNearest<T>(this IList<T> candidates, Component from) where T : Component
        {
            T nearest = null;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < candidates.Count; i++)
            {
                if (candidates[i] == null)
                    continue;
                float distance = candidates[i].transform.position.DistanceTo(from.transform.position);
                if (distance < nearestDistance)
                {
                    nearest = candidates[i];
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
        #endregion

        #region Objects
        public static SpriteRenderer Sprite(this GameObject go) => go.GetComponent<SpriteRenderer>();

        public static bool HasParameter(this Animator animator, string name) => animator.parameters.Any(x => x.name == name);

        public static void Set(this Resolution resolution) => Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        /// <summary>
        /// Destroys every child of the parent.
        /// </summary>
        public static void Clear(this Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static void Clear(this GameObject parent) => parent.transform.Clear();

        /// <summary>
        /// The first descendant named name, depth first; null when there is none.
        /// </summary>
        public static GameObject QChilds(this Component root, string name)
        {
            for (int i = 0; i < root.transform.childCount; i++)
            {
                Transform child = root.transform.GetChild(i);
                if (child.name == name)
                    return child.gameObject;
                GameObject found = child.QChilds(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T QChilds<T>(this Component root, string name) where T : Component
        {
            GameObject found = root.QChilds(name);
            return found == null ? null : found.GetComponent<T>();
        }

        public static T QChilds<T>(this GameObject root, string name) where T : Component => root.transform.QChilds<T>(name);

        /// <summary>
        /// Puts the translation of the I2 term into the first text under root, hidden rows included.
        /// </summary>
        public static void TranslateChildrenText(this Component root, string term)
        {
            root.GetComponentInChildren<TMP_Text>(true).text = LocalizationManager.GetTermTranslation(term);
        }
        #endregion

        #region UI Toolkit
        public static void Show(this VisualElement element, bool show) => element.style.display = show ? DisplayStyle.Flex : DisplayStyle.None;

        public static void BorderRadius(this VisualElement element, float radius)
        {
            element.style.borderTopLeftRadius = radius;
            element.style.borderTopRightRadius = radius;
            element.style.borderBottomLeftRadius = radius;
            element.style.borderBottomRightRadius = radius;
        }

        public static void Margin(this VisualElement element, float margin)
        {
            element.style.marginTop = margin;
            element.style.marginBottom = margin;
            element.style.marginLeft = margin;
            element.style.marginRight = margin;
        }
        #endregion
    }
}
