/*
 * Applies cursor texture, lock mode and visibility through the Cursor class; a null texture leaves
 * the current cursor texture unchanged.
 */
using UnityEngine;

namespace Core.Callers
{
    public class CursorCaller : Caller
    {
        [Space]

        [SerializeField] private bool _visibility;
        [SerializeField] private Texture2D _texture;
        [SerializeField] private CursorLockMode _lockMode;

        public override void Call()
        {
            if (_texture != null) Cursor.Texture = _texture;
            Cursor.LockMode = _lockMode;
            Cursor.Visibility = _visibility;
        }

        public void SetCursor() => Call();
        /// <summary>
        /// Does the same as Call with the given values instead of the serialized fields, and does
        /// not store them.
        /// </summary>
        public void SetCursor(bool visibility, Texture2D sprite, CursorLockMode lockMode)
        {
            if (sprite != null) Cursor.Texture = sprite;
            Cursor.LockMode = lockMode;
            Cursor.Visibility = visibility;
        }
    }
}
