/*
 * An asset listing effect identifiers. GetEffect loads it from Resources on every call and returns
 * the first entry whose ID matches, so with duplicate IDs the earliest one wins. It returns null
 * when nothing matches.
 */
using UnityEngine;

namespace Core
{
    [CreateAssetMenu(menuName = "Core/Effects/Game Effects")]
    public class GameEffectSO : ScriptableObject
    {
        [SerializeField]
        EffectIdentifier[] m_Ids;

        public static GameObject GetEffect(string id)
        {
            foreach (var identifier in Resources.Load<GameEffectSO>("Effects/GameEffects").m_Ids)
                if (identifier.IsIDEqualTo(id, out var effect))
                    return effect;
            return null;
        }
    }
}
