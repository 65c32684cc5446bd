/*
 * Tracks the allied and enemy entities gathered at one grid cell, and picks random targets and
 * positions inside that cell. Join and Leave sort troops into two lists by their IsEnemy flag.
 * Update removes null or dead entries, and the melee queries call it first so they only see living
 * entities. Position, size and distance to the grid's centre all come from the GridPiece passed to
 * the constructor.
 */
using System.Collections.Generic;
using Core.Entities;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// BattlePoints are used to represent a instance of group of entities (Allies and enemies)
    /// </summary>
    public class BattlePoint
    {
        /// <summary>
        /// Cell this point stands on. It supplies Position, the area used by GetRandomPosition, and
        /// the sort key returned by DistanceToCenter.
        /// </summary>
        GridPiece _gridPiece;

        #region Properties
        public Vector2 Position => this._gridPiece.Offset;
        public List<Entity> Allies { get; private set; }
        public List<Entity> Enemies { get; private set; }

        public int AllyCount => this.Allies.Count;
        public int EnemyCount => this.Enemies.Count;

        BattlePoint()
        {
            this.Allies = new List<Entity>();
            this.Enemies = new List<Entity>();
        }

        public BattlePoint(GridPiece gridPiece)
            : this()
        {
            this._gridPiece = gridPiece;
        }

        #endregion

        #region Methods
        public bool IsEmpty()
        {
            return this.AllyCount == 0
                && this.EnemyCount == 0;
        }

        /// <summary>
        /// Checks the opposing side. For an enemy caller it is true when no allies are here, and
        /// for an ally caller when no enemies are; GetOccupiedGroup relies on this to skip points
        /// with no opponents.
        /// </summary>
        public bool IsEmpty(bool isEnemy)
        {
            if (isEnemy && this.AllyCount == 0)
                return true;
            if (isEnemy == false && this.EnemyCount == 0)
                return true;
            return false;
        }


        public void Join(Troop troop)
        {
            if (troop.IsEnemy)
            {
                this.Enemies.Add(troop);
            }
            else
            {
                this.Allies.Add(troop);
            }
        }

        /// <summary>
        /// The list is chosen by the troop's IsEnemy value at the moment of the call, so the flag
        /// must match the one it had at Join.
        /// </summary>
        public void Leave(Troop troop)
        {
            if (troop.IsEnemy)
            {
                this.Enemies.Remove(troop);
            }
            else
            {
                this.Allies.Remove(troop);
            }
        }

        public void Update()
        {
            // Walks each list backwards so that RemoveAt does not shift entries still waiting to
            // be visited.
            for (int i = this.Allies.Count - 1; i >= 0; --i)
            {
                var self = this.Allies[i];
                if (self == null
                    || !self.IsAlive)
                {
                    this.Allies.RemoveAt(i);
                }
            }

            for (int i = this.Enemies.Count - 1; i >= 0; --i)
            {
                var self = this.Enemies[i];
                if (self == null
                    || !self.IsAlive)
                {
                    this.Enemies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// True when at least one ally survives the prune. Because Update has already removed null
        /// and dead entries, any remaining ally returns true.
        /// </summary>
        public bool AllyHasMelee()
        {
            this.Update();
            foreach (var self in this.Allies)
            {
                if (self == null || !self.IsAlive)
                    continue;

                return true;
            }
            return false;
        }

        public bool EnemyHasMelee()
        {
            this.Update();
            foreach (var self in this.Enemies)
            {
                if (self == null || !self.IsAlive)
                    continue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Precondition: at least one ally must remain after the prune. Random.Range(0, 0) returns
        /// 0, and indexing an empty list throws.
        /// </summary>
        public Entity GetRandomAllyMelee()
        {
            this.Update();
            return this.Allies[Random.Range(0, this.Allies.Count)];
        }

        public Entity GetRandomEnemyMelee()
        {
            this.Update();
            return this.Enemies[Random.Range(0, this.Enemies.Count)];
        }

        /// <summary>
        /// Picks a point in the square of side Size centred on Position. For Position (4, 2) and
        /// Size 2, x falls in 3..5 and y in 1..3.
        /// </summary>
        public Vector2 GetRandomPosition()
        {
            var position = this.Position;
            var halfSize = this._gridPiece.Size / 2f;

            var posX = Random.Range(position.x - halfSize, position.x + halfSize);
            var posY = Random.Range(position.y - halfSize, position.y + halfSize);
            return new Vector2(posX, posY);
        }

        public float DistanceToCenter() => this._gridPiece.DistanceToCenter;
        #endregion
    }
}
