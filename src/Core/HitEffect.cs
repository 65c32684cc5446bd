/*
 * Shows floating damage numbers from a pool of prefab instances configured by a HitEffectSO asset.
 * The HitEffect singleton prewarms a queue at Start. Request takes an instance, sets its text,
 * color and scale, and floats it upward for Lifetime. Return then shrinks it over EndDuration and
 * queues it again. The color comes from the player king's or the wave king's hit color, depending
 * on the requested side.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;

using Core.OperatingModes;

using GameplayInterface;

using TMPro;

using UnityEngine;

#endregion

namespace Core
{
    /// <summary>
    /// Tuning data for hit numbers: pool sizes, the prefab, a scale range, timings, force ranges
    /// and the normal and critical colors.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/Effects/Hit Effect")]
    public class HitEffectSO : ScriptableObject
    {
        [SerializeField]
        int m_StartPoolSize;
        [SerializeField]
        int m_MaxPoolSize;

        [Space]
        [SerializeField]
        GameObject m_HitEffectPrefab;

        [Space]
        [SerializeField]
        float m_MinScale;
        [SerializeField]
        float m_MaxScale;

        [Space]
        [SerializeField]
        float m_Lifetime;
        [SerializeField]
        float m_EndDuration;

        [Space]
        [SerializeField]
        float m_MinHorizontalForce;
        [SerializeField]
        float m_MaxHorizontalForce;

        [Space]
        [SerializeField]
        float m_MinVerticalForce;
        [SerializeField]
        float m_MaxVerticalForce;

        [Space]
        [SerializeField]
        [ColorUsage(true, true)]
        Color m_NormalColor = Color.white;
        [SerializeField]
        [ColorUsage(true, true)]
        Color m_CriticalColor = Color.white;

        public int StartPoolSize => m_StartPoolSize;

        public GameObject HitEffectPrefab => m_HitEffectPrefab;

        public float MinScale => m_MinScale;

        public float MaxScale => m_MaxScale;

        public float Lifetime => m_Lifetime;

        public float EndDuration => m_EndDuration;

        public float MinHorizontalForce => m_MinHorizontalForce;

        public float MaxHorizontalForce => m_MaxHorizontalForce;

        public float MinVerticalForce => m_MinVerticalForce;

        public float MaxVerticalForce => m_MaxVerticalForce;

        public int MaxPoolSize => m_MaxPoolSize;

        public Color GetHitColor(bool critical)
            => critical ? m_CriticalColor : m_NormalColor;
        public Color GetCriticalColor()
            => m_CriticalColor;
    }

    /// <summary>
    /// Generic HitEffect class that spawn hit effect on request based on context
    /// </summary>
    public class HitEffect : Singleton<HitEffect>
    {
        /// <summary>
        /// Inactive instances that are ready to reuse; instances in use are not held here.
        /// </summary>
        Queue<GameObject> m_objectPool = new();

        /// <summary>
        /// Counts every instance created, whether queued or in use. Get compares this count with
        /// MaxPoolSize.
        /// </summary>
        static int m_CurrentPoolSize = 0;

        [SerializeField]
        HitEffectSO m_Settings;

        void Start()
        {
            // Prewarms StartPoolSize inactive instances so the first hits do not need to
            // instantiate.
            for (var i = 0; i < m_Settings.StartPoolSize; i++)
            {
                m_CurrentPoolSize++;
                var hitInstance = Instantiate(m_Settings.HitEffectPrefab, transform);
                hitInstance.SetActive(false);
                m_objectPool.Enqueue(hitInstance);
            }
        }

        public static GameObject Request(Vector2 requestPos, float damage, bool critical, bool castleDamage, HitEffectColor type)
        {
            // Zero-damage, critical and castle hits force creation even when the cap is reached,
            // so only ordinary hits can be dropped.
            var hitInstance = Instance.Get((damage == 0) | critical | castleDamage);
            // An ordinary hit with the pool exhausted and at its cap shows nothing, and the caller
            // receives null.
            if (hitInstance == null) return null;
            hitInstance.SetActive(true);

            var txt = hitInstance.GetComponentInChildren<TMP_Text>();
            // Rounds up: 12.1 damage shows "13", and a critical 12.1 shows "13!".
            txt.text = $"{Mathf.Ceil(damage)}";
            if (critical) txt.text += "!";

            Color color = default;
            // A type other than these two leaves the color at default, which is all zero.
            switch (type)
            {
                case HitEffectColor.Allies:
                    color = Wave.PlayerKing.Scriptable.HitColor.SetAlpha(1);
                    break;
                case HitEffectColor.Enemies:
                    color = Wave.WaveKing.Scriptable.HitColor.SetAlpha(1);
                    // When both kings share a hit color, enemy numbers turn gray so the two sides
                    // can still be told apart.
                    if (Wave.PlayerKing.Scriptable.HitColor == Wave.WaveKing.Scriptable.HitColor)
                        color = Color.gray;
                    break;
            }

            var randomScale = UnityEngine.Random.Range(Instance.m_Settings.MinScale, Instance.m_Settings.MaxScale);
            // Critical and zero-damage hits replace the random scale with a fixed 1.5.
            if (critical) randomScale = 1.5f;
            // Zero damage also overrides the side color from the switch above.
            if (damage == 0)
            {
                randomScale = 1.5f;
                color = Color.gray;
            }

            txt.color = color;
            // The two-argument Vector3 constructor sets the z scale to 0.
            hitInstance.transform.localScale = new Vector3(randomScale, randomScale);

            Instance.StartCoroutine(coroutine());

            return hitInstance;

            System.Collections.IEnumerator coroutine()
            {
                // The coroutine runs synchronously up to its first yield, so the position is
                // already set when Request returns.
                hitInstance.transform.position = requestPos;
                foreach (var _ in new Progress(Instance.m_Settings.Lifetime, GameplayUI.Instance.PanelAnimation))
                {
                    // Rises one world unit per second of frame time for as long as the Progress
                    // lasts.
                    hitInstance.transform.position += Time.deltaTime * 1f * Vector3.up;
                    yield return null;
                }
                Return(hitInstance);
            }
        }

        public static void Return(GameObject hitInstance)
        {
            // Shrinks from whatever scale Request assigned, so critical numbers start from 1.5.
            var startScale = hitInstance.transform.localScale;

            Instance.StartCoroutine(coroutine());

            IEnumerator coroutine()
            {
                foreach (var i in new Progress(Instance.m_Settings.EndDuration, GameplayUI.Instance.PanelAnimation))
                {
                    hitInstance.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, i);
                    yield return null;
                }
                hitInstance.SetActive(false);
                // The instance rejoins the queue only after the shrink ends, so it cannot be
                // reused mid-animation.
                Instance.m_objectPool.Enqueue(hitInstance);
            }
        }

        /// <summary>
        /// Prefers a queued instance. When the queue is empty, it creates a new inactive one unless
        /// the cap is reached and force is false. For example, with MaxPoolSize 20, twenty created
        /// and none queued, an ordinary hit gets null while a critical hit gets a twenty-first
        /// instance.
        /// </summary>
        GameObject Get(bool force = false)
        {
            if (m_objectPool.Count <= 0)
            {
                if (!force && m_CurrentPoolSize >= m_Settings.MaxPoolSize)
                    return null;

                m_CurrentPoolSize++;
                var newInstance = Instantiate(m_Settings.HitEffectPrefab, transform);
                newInstance.SetActive(false);

                return newInstance;
            }
            return m_objectPool.Dequeue();
        }
    }
}
