namespace Core
{
    /// <summary>
    /// Values are AudioSource priorities: 0 is the highest, 256 the lowest.
    /// </summary>
    public enum AudioPriority
    {
        HIGH_PRIORITY = 0,
        MUSIC = 32,
        AMBIENCE = 64,
        BUILDING_EFFECT_OR_ATTACK = 128,
        TROOP_ATTACK = 192,
        LOW_PRIORITY = 256
    }
}
