/*
 * Stores one font collection per input platform and a public main font asset, in an asset created
 * from the Core/Main menu.
 */
using System;
using Core.Fonts;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Core.Main
{
    [CreateAssetMenu(menuName = "Core/Main/Font Icons")]
    public class FontIconSo : ScriptableObject
    {
        /// <summary>
        /// Space only adds a gap in the inspector.
        /// </summary>
        [Space, SerializeField] FontCollectionSo Xbox;
        [SerializeField] FontCollectionSo Switch;
        [SerializeField] FontCollectionSo Computer;
        [SerializeField] FontCollectionSo Playstation;

        public UnityEngine.TextCore.Text.FontAsset MainFont;
    }
}
