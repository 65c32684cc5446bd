// Stand-in for UnityEngine.TextCore.Text: the font asset type the game's font packs reference.
namespace UnityEngine.TextCore.Text
{
    public class FontAsset : ScriptableObject
    {
    }
}
