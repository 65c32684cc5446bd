/*
 * On Awake, swaps in the player king's ground sprite, unless Wave has no player king.
 */
using UnityEngine;

namespace Core.Controllers
{
    public class GroundSpriteSwitcher : MonoBehaviour
    {
        private void Awake()
        {
            if(Wave.PlayerKing == null) return;
            GetComponent<SpriteRenderer>().sprite = Wave.PlayerKing.Scriptable.Ground;
        }
    }
}
