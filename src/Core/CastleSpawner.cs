/*
 * Shows the player king's castle card in the castle area on load and puts every child sprite at
 * that area's sorting order.
 */
using Core.Kingdoms;
using UnityEngine;

namespace Core
{
    public class CastleSpawner : MonoBehaviour
    {
        [SerializeField]
        private KingdomArea m_CastleArea;
        private void Awake()
        {
            // With no king chosen, nothing is changed.
            if (Wave.PlayerKing == null) return;

            m_CastleArea.SetCard(Wave.PlayerKing.Scriptable.Castle, true);

            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingOrder = m_CastleArea.m_LayerID;
            }
        }
    }
}
