namespace Core
{
    /// <summary>
    /// Whose hit colour a hit number takes: Allies for hits the player's side deals, Enemies for
    /// hits the wave king's side deals. Entity.Damage names them by the side that is hit: Red when
    /// an enemy is hit, Blue when an ally is.
    /// </summary>
    public enum HitEffectColor
    {
        Allies,
        Enemies,
        Red = Allies,
        Blue = Enemies
    }
}
