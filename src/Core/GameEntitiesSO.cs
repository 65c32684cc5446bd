/*
 * Asset that maps inspector-entered names to card assets, read through the string indexer.
 */
using System;
using System.Linq;

using Core.Itens;
using UnityEngine;

namespace Core
{
    [Serializable]
    public class GameEntity
    {
        [SerializeField] private string m_Name;
        [SerializeField] private CardSo m_Entity;

        public string Name => m_Name;
        public CardSo Entity => m_Entity;
    }

    [CreateAssetMenu(menuName = "Game/Entities/Game Entities")]
    public class GameEntitiesSO : ScriptableObject
    {
        [SerializeField] private GameEntity[] m_Entities;

        /// <summary>
        /// First throws when no entry has the name; with duplicate names the earliest entry wins.
        /// </summary>
        public CardSo this[string name] => m_Entities.First((e) => e.Name == name).Entity;
    }
}
