/*
 * Serializable pair of a string ID and an effect prefab, searched by GameEffectSO. IsIDEqualTo
 * always outputs the effect, even when the IDs do not match.
 */
using UnityEngine;

namespace Core
{
    [System.Serializable]
    public class EffectIdentifier
    {
        [SerializeField]
        string m_Identifier;
        [SerializeField]
        GameObject m_Effect;

        public string ID => m_Identifier;
        public GameObject Effect => m_Effect;

        public bool IsIDEqualTo(string id,out GameObject effect)
        {
            effect = m_Effect;
            return id == m_Identifier;
        }
    }
}
