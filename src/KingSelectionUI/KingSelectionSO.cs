/*
 * Asset that holds the card prefab and the king collection; KingSelection_Main reads both to build
 * one card per king.
 */
using Core.Entities;
using UnityEngine;

namespace KingSelectionUI
{
    [CreateAssetMenu(menuName = "Core/UI/King Selection")]
    public class KingSelectionSO : ScriptableObject
    {
        [SerializeField] private GameObject m_CardPrefab;
        public GameObject CardPrefab => m_CardPrefab;

        [SerializeField] private KingCollectionSo m_Kings;
        public KingCollectionSo Kings => m_Kings;
    }
}
