/*
 * Removes itself as soon as it wakes, so it only works in the editor. There, its gizmo draws the
 * configured default explosion range as a yellow circle around the world origin.
 */
using System;
using Core.Entities;
using Core.Kingdoms;
using Core.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Core
{
    public class Gameplay_Testing : MonoBehaviour
    {
        [SerializeField] private GlobalEntitySettingsSO m_Settings;
        
        private void Awake()
        {
            DestroyImmediate(this);
        }

        private void OnDrawGizmos()
        {
            Gizmosf.DrawCircle(Vector3.zero, transform.forward, m_Settings.DefaultExplosionRange, Color.yellow.SetAlpha(0.1f), Color.yellow);
        }
    }
}
