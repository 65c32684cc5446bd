/*
 * Wraps Unity's cursor with a remembered visibility, lock mode and texture, plus two override
 * flags. Overhide forces the cursor hidden and locked; Overshow forces it visible. While an
 * override is on, Visibility changes are only stored, and LockMode changes are only stored while
 * Overhide is on. Clearing an override reapplies the stored state. The overrides exclude each
 * other: a request for one while the other is active leaves it false.
 */
using UnityEngine;


namespace Core
{
    public static class Cursor
    {
        static bool _overhide;
        static bool _overshow;
        static bool _visibility;
        #region CURSOR
        /// <summary>
        /// Loads the texture asset from Resources on first access and caches it for later calls.
        /// </summary>
        public static CursorTexturesSO Textures => m_Textures ??= Resources.Load<CursorTexturesSO>("Cursor/CursorTextures");
        static CursorTexturesSO m_Textures;
        static Texture2D _texture;
        static CursorLockMode _lockMode;
        #endregion
        #region INPUT_ACTIONS
        public static Input.InputAxis Delta => Input.MouseDelta;
        public static Input.InputAxis Position => Input.MousePosition;
        #endregion

        public static bool Overhide
        {
            get => _overhide;
            set
            {
                if (_overhide == value)
                    return;
                // While Overshow is active, any change request leaves Overhide false.
                if (_overshow)
                { _overhide = false; return; }
                _overhide = value;
                if (value)
                {
                    UnityEngine.Cursor.visible = false;
                    UnityEngine.Cursor.lockState = CursorLockMode.Locked;
                    return;
                }
                // Releasing the override restores the stored visibility, lock mode and texture,
                // with the hotspot at the texture's origin.
                UnityEngine.Cursor.visible = Visibility;
                UnityEngine.Cursor.lockState = LockMode;
                UnityEngine.Cursor.SetCursor(_texture, Vector2.zero, CursorMode.Auto);
            }
        }
        public static bool Overshow
        {
            get => _overshow;
            set
            {
                if (_overshow == value)
                    return;
                if (_overhide)
                { _overshow = false; return; }
                _overshow = value;
                if (value)
                {
                    // Overshow only forces visibility; the lock mode stays as it was.
                    UnityEngine.Cursor.visible = true;
                    return;
                }
                UnityEngine.Cursor.visible = Visibility;
                UnityEngine.Cursor.lockState = LockMode;
                UnityEngine.Cursor.SetCursor(_texture, Vector2.zero, CursorMode.Auto);
            }
        }
        public static bool Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value)
                    return;
                _visibility = value;
                // The stored value is applied later, when the active override is cleared.
                if (_overhide || _overshow)
                    return;
                UnityEngine.Cursor.visible = value;
            }
        }
        public static Texture2D Texture
        {
            get => _texture;
            set
            {
                if (value == _texture)
                    return;
                _texture = value;
                // The texture is applied at once, even while an override is active.
                UnityEngine.Cursor.SetCursor(value, Vector2.zero, CursorMode.Auto);
            }
        }
        public static CursorLockMode LockMode
        {
            get => _lockMode;
            set
            {
                if (_lockMode == value)
                    return;
                _lockMode = value;
                // Only Overhide defers lock changes; under Overshow the new mode applies
                // immediately.
                if (_overhide) return;
                UnityEngine.Cursor.lockState = value;
            }
        }

        /// <summary>
        /// Resets the static state from Unity's current cursor before scenes load, so values from
        /// an earlier play session do not carry over when static fields are not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            _overhide = false;
            _overshow = false;
            _texture = null;
            _visibility = UnityEngine.Cursor.visible;
            _lockMode = UnityEngine.Cursor.lockState;
        }
    }
}
