/*
 * On load, gives each child sprite a random tree sprite, grey brightness, uniform scale and
 * facing. The sprites come from the king's tree set or from the serialized list.
 */
using UnityEngine;

namespace Core
{
    public class TreeRandomizer : MonoBehaviour
    {
        [SerializeField, Range(0, 1)]
        private float m_BrightnessA;

        [SerializeField, Range(0, 1)]
        private float m_BrightnessB;

        [Space]
        [SerializeField, Range(0,2)]
        private float m_SizeA, m_SizeB;

        [Space]
        [SerializeField]
        private bool m_UseKingTrees;

        [SerializeField]
        private Sprite[] m_Trees;


        private void Awake()
        {
            Randomize();
        }

        void Randomize ()
        {
            var tRenderers = GetComponentsInChildren<SpriteRenderer>();
            // Reading the king's trees requires a player king to be set.
            var trees = m_UseKingTrees ? Wave.PlayerKing.Scriptable.Trees : m_Trees;

            // With an empty set, the children keep their sprites and all other randomizing is
            // skipped.
            if (trees.Length == 0) 
                return;

            foreach (var tRenderer in tRenderers)
            {
                // Set sprite
                tRenderer.sprite = trees.GetRandom();

                // Set color
                float value = Random.Range(m_BrightnessA, m_BrightnessB);
                tRenderer.color = new(value, value, value, 1);

                // Set size
                float size = Random.Range(m_SizeA, m_SizeB);
                tRenderer.transform.localScale = new(size, size, size);

                // Set side
                bool rot = Random.Range(0, 100) > 50;
                tRenderer.transform.localEulerAngles = new(0, rot ? 180 : 0, 0);
            }
        }
    }
}
