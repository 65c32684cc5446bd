namespace Core.Entities
{
    /// <summary>
    /// A troop that blows up on its foes once one is within its attack range, dying with it.
    /// </summary>
    public class Exploder : Troop
    {
        public void ExploderAttack()
        {
            if (!IsAlive)
                return;

            Explode(PlayData.AttackStrength, Scriptable.AttackRange);
            // Its own MaxHP as damage kills it without a hit number.
            Damage(PlayData.MaxHP);
        }
    }
}
