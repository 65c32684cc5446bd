/*
 * Stores general game settings in an asset: custom argument strings, a target frame rate of 60 by
 * default, and a slow-update interval of 4 by default.
 */
using Core.Collections;
using Core.Entities;
using Core.Fonts;
using Core.Itens;
using Core.Levels;
using TMPro;
using UnityEngine;

namespace Core.Main
{
    [CreateAssetMenu(menuName = "Core/Main/Game Configuration")]
    public class GameOptionsSo : ScriptableObject
    {
        [Space] 
        public string[] CustomArgs;
        public int TargetFramerate = 60;

        public float SlowUpdateInterval = 4;
    }
}
