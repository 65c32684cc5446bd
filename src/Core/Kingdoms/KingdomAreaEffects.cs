/*
 * Holds per-area card effect values; SkeletonOnDeath is kept as an integer.
 */
namespace Core.Kingdoms
{
    public class KingdomAreaEffects
    {
        #region CardEffects

        public int SkeletonOnDeath { get; set; }

        #endregion
    }
}
