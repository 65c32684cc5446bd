/*
 * A building type that adds no behaviour of its own to Building.
 */
namespace Core.Entities
{
    public class Vault : Building
    {
    }
}
