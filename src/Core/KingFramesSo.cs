/*
 * Maps each CardOwnership value to a frame sprite assigned in the Inspector. The asset can be
 * created from the Core/Item/King Frames menu.
 */
using UnityEngine;

namespace Core
{

    [CreateAssetMenu(menuName = "Core/Item/King Frames")]
    public class KingFramesSo : ScriptableObject
    {
        [SerializeField] Sprite _kingOfNothing, 
                                _kingOfSpells, _kingOfBlood, _kingOfCoins, _kingOfStone,
                                _kingOfWar, _kingOfNomads,
                                _kingOfArrows,
                                _kingOfKings;

        public Sprite Request(CardOwnership owner)
        {
            // Unlisted values fall to the discard arm, and a null reference in the chosen field is
            // replaced by ?? below. In both cases the result is _kingOfNothing.
            var king = owner switch
            {
                CardOwnership.KingOfNothing => _kingOfNothing,
                CardOwnership.KingOfSpells => _kingOfSpells,
                CardOwnership.KingOfBlood => _kingOfBlood,
                CardOwnership.KingOfCoins => _kingOfCoins,
                CardOwnership.KingOfStone => _kingOfStone,

                CardOwnership.KingOfWar => _kingOfWar,
                CardOwnership.KingOfNomads => _kingOfNomads,

                CardOwnership.KingOfArrows => _kingOfArrows,
                CardOwnership.KingOfKings => _kingOfKings,

                _ => _kingOfNothing,
            };
            return king ?? _kingOfNothing;
        }
    }
}
