/*
 * Asset holding the normal and king-spell cursor textures, loaded by Cursor.Textures from
 * Resources.
 */
using UnityEngine;

namespace Core
{
    [CreateAssetMenu(menuName = "Core/Cursors/Cursor Textures")]
    public class CursorTexturesSO : ScriptableObject
    {
        public Texture2D NormalCursor;
        public Texture2D KingSpellCursor;
    }
}
