/*
 * Draws lines between two points using pooled LineRenderers, as short blue or red flashes or as a
 * constant line the caller keeps. Awake stores the static Instance that every static method reads,
 * so a ThunderEffect must have awoken before any call. Flash lines return to the pool by
 * themselves, while constant lines go back through ReturnConstant.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Pool;


namespace Core
{
    public class ThunderEffect : EffectPool<LineRenderer>
    {
        /// <summary>
        /// Copied from the prefab's start width whenever the pool creates a line; used when no
        /// width is passed and for constant lines.
        /// </summary>
        private float m_DefaultWidth;
        private static ThunderEffect Instance;


        [SerializeField] private Material m_BlueMaterial;
        [SerializeField] private Material m_RedMaterial;

        [SerializeField, Space] private GameObject _linePrefab;

        private static Pool<LineRenderer> Pool => Instance._pool;

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override LineRenderer OnCreateElement()
        {
            var t = Instantiate(_linePrefab).GetComponent<LineRenderer>();
            m_DefaultWidth = t.startWidth;
            t.positionCount = 2;
            t.transform.parent = this.transform;
            return t;
        }

        protected override void OnDestroyElement(LineRenderer element)
        {
            Destroy(element.gameObject);
        }

        protected override void OnGetElement(LineRenderer element)
        {
            element.gameObject.SetActive(true);
        }

        protected override void OnReleaseElement(LineRenderer element)
        {
            element.gameObject.SetActive(false);
            // Every Create, CreateRed and CreateConstant gives the line a fresh material copy, so
            // the copy goes when the line returns to the pool.
            Destroy(element.material);
        }

        public static void Create(Vector2 pos1, Vector2 pos2, float? width = null, Action<LineRenderer> config = null)
        {
            var lr = Pool.Get();
            lr.material = Instantiate(Instance.m_BlueMaterial);

            // A passed width sets both ends; null falls back to m_DefaultWidth. For example, width
            // 0.3 gives 0.3 at start and end.
            if (width is float f)
            {
                lr.startWidth = f;
                lr.endWidth = f;
            }
            else
            {
                lr.startWidth = Instance.m_DefaultWidth;
                lr.endWidth = Instance.m_DefaultWidth;
            }

            lr.positionCount = 2;
            lr.SetPosition(0, pos1);
            lr.SetPosition(1, pos2);

            // Runs after the defaults, so config can override width, positions or material
            // settings.
            config?.Invoke(lr);

            // The local coroutine captures lr. It hides and then shows the line for 0.05 s each,
            // twice, so the line is released about 0.2 s after the call.
            IEnumerator Effect()
            {
                for (int i = 0; i < 2; i++)
                {
                    lr.gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.05f);
                    lr.gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.05f);
                }

                Pool.Release(lr);
                yield break;
            }

            // Started on Instance, so the flicker and the release depend on that object staying
            // active, not on the caller.
            Instance.StartCoroutine(Effect());
        }

        /// <summary>
        /// Same steps as Create, but with a copy of the red material.
        /// </summary>
        public static void CreateRed(Vector2 pos1, Vector2 pos2, float? width = null, Action<LineRenderer> config = null)
        {
            var lr = Pool.Get();
            lr.material = Instantiate(Instance.m_RedMaterial);


            if (width is float f)
            {
                lr.startWidth = f;
                lr.endWidth = f;
            }
            else
            {
                lr.startWidth = Instance.m_DefaultWidth;
                lr.endWidth = Instance.m_DefaultWidth;
            }

            lr.positionCount = 2;
            lr.SetPosition(0, pos1);
            lr.SetPosition(1, pos2);

            config?.Invoke(lr);

            IEnumerator Effect()
            {
                for (int i = 0; i < 2; i++)
                {
                    lr.gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.05f);
                    lr.gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.05f);
                }

                Pool.Release(lr);
                yield break;
            }

            Instance.StartCoroutine(Effect());
        }

        /// <summary>
        /// Returns an active blue line at the default width with no positions set here. The caller
        /// places it and must pass it to ReturnConstant to give it back to the pool.
        /// </summary>
        public static LineRenderer CreateConstant()
        {
            var lr = Pool.Get();
            lr.material = Instantiate(Instance.m_BlueMaterial);

            lr.startWidth = Instance.m_DefaultWidth;
            lr.endWidth = Instance.m_DefaultWidth;

            return lr;
        }

        public static void ReturnConstant(LineRenderer renderer)
        {
            Pool.Release(renderer);
        }
    }
}
