using UnityEngine;
using Core.Kingdoms;

namespace Core.Itens
{
    /// <summary>
    /// The spell cards Combustion, Frost, Static, Carnage and SteelCoat: each asset sets the stack
    /// of its own effect, and a cast gives the troops of a troop plot one more of it.
    /// </summary>
    [CreateAssetMenu(menuName = "Cards/Stack Spell")]
    public class StackSpellSo : SpellSo
    {
        public Boost Stack = Boost.CreateDefault();

        protected override void Apply(KingdomArea area)
        {
            area.AddLocalBoost(this, Stack);
        }

        /// <summary>
        /// Thrown into the pit, a spell only pays the pit's coins.
        /// </summary>
        public override void ApplyOnPit()
        {
        }

        public override string DevsDescription()
        {
            return "Dá às tropas do terreno um acúmulo do efeito do feitiço";
        }

        public override bool CanPlace(KingdomArea area)
        {
            return area.IsTroop;
        }
    }
}
