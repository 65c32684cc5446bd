/*
 * Copies the hits from Game.OvelapCircle into a list sized to the hit count, then returns the
 * array through Main.GArray.Return.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Entities
{
    /// <summary>
    /// The colliders within a blast radius.
    /// </summary>
    public static class ExplosionChecker
    {
        public static List<Collider2D> OverlapCollider(Vector2 position, float radius)
        {
            var (colliders, count) = Game.OvelapCircle(position, radius);

            var result = new List<Collider2D>(count);
            // Only the first count entries are hits: a count of 3 gives 3 colliders, whatever the
            // array's length.
            for (int i = 0; i < count; i++)
                result.Add(colliders[i]);

            Main.GArray.Return(colliders);
            return result;
        }

        /// <summary>
        /// Drops z, then copies the list into an array.
        /// </summary>
        public static Collider2D[] OverlapCollider(Vector3 position, float radius)
            => OverlapCollider((Vector2)position, radius).ToArray();
    }
}
