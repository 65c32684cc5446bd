/*
 * Stores the calendar's five sprites in a ScriptableObject asset and picks one of them at random.
 */
using UnityEngine;

namespace GameplayInterface
{
    [CreateAssetMenu(menuName = "Core/GameplayUI/Calendar Options")]
    public class CalendarOptionsSO : ScriptableObject
    {
        public CalendarSprites Sprites;
    }

    [System.Serializable]
    public class CalendarSprites
    {
        public Sprite Normal;
        public Sprite Store;
        public Sprite Policy;
        public Sprite Disaster;
        public Sprite Victory;
        
        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so it returns indices 0 to 4 with
        /// equal chance, one for each sprite field in declared order.
        /// </summary>
        public Sprite GetRandom()
        {
            int randIndex = UnityEngine.Random.Range(0, 5);

            Sprite sprite = randIndex switch
            {
                0 => Normal,
                1 => Store,
                2 => Policy,
                3 => Disaster,
                4 => Victory,
                _ => null
            };

            return sprite;
        }
    }
}
