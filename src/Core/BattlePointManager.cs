/*
 * Places troops at battle points. When both sides are waiting, it pairs an ally with an enemy in
 * the most central empty cell; a lone requester is sent to a cell where its opponents already are.
 * Awake creates one BattlePoint per grid cell and sorts them by distance to the centre, so every
 * linear search prefers central cells. Request queues each entity at most once per side. Update
 * drains the queues and answers each request through its callback. Lazily cached lists of eligible
 * troops back AlliesLeft and EnemiesLeft until they are recached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Entities;
using UnityEngine;

namespace Core
{
    public class BattlePointManager : MonoBehaviour
    {
        /// <summary>
        /// Each UpdateRequests call serves one pair or one lone request, so at most five pairs (ten
        /// troops) are placed per frame.
        /// </summary>
        const int ITERATIONS_PER_UPDATE = 5;

        Grid _grid;
        List<BattlePoint> _points;
        /// <summary>
        /// Point most recently returned by GetOccupiedGroup. It is skipped on the next search so
        /// lone requesters rotate across occupied points, and it is the fallback when no other
        /// point qualifies.
        /// </summary>
        BattlePoint _lastOccupiedShown;

        Queue<BattlePointRequest> _alliesQueue;
        Queue<BattlePointRequest> _enemiesQueue;

        /// <summary>
        /// Built on first read and kept until RecacheAllies sets it to null. AlliesLeft therefore
        /// counts troops as they were at the last rebuild, not deaths since then.
        /// </summary>
        List<Core.Entities.Entity> m_BattlePointAlliesCache;
        /// <summary>
        /// Pega entidades do tipo "Ally" e remove as que não estão no grid
        /// </summary>
        List<Core.Entities.Entity> m_BattlePointAllies
            => this.m_BattlePointAlliesCache ??= Wave.Allies
                .Where(entity =>
                {
                    if (entity == null)
                        return false;
                    var troop = entity as Troop;
                    // Troops flagged AlwaysAttackNearest or BattlePointDisabled are left out of
                    // the count, along with dead ones.
                    return troop.IsAlive && !troop.AlwaysAttackNearest && !troop.BattlePointDisabled;
                }).ToList();

        List<Core.Entities.Entity> m_BattlePointEnemiesCache;
        /// <summary>
        /// Pega entidades do tipo "Enemy" e remove as que não estão no grid
        /// </summary>
        List<Core.Entities.Entity> m_BattlePointEnemies
            => this.m_BattlePointEnemiesCache ??= Wave.Enemies
                .Where(entity =>
                {
                    if (entity == null)
                        return false;
                    var troop = entity as Troop;
                    return troop.IsAlive && !troop.AlwaysAttackNearest && !troop.BattlePointDisabled;
                }).ToList();

        int AllyQueueCount => this._alliesQueue.Count;
        int EnemyQueueCount => this._enemiesQueue.Count;

        /// <summary>
        ///  Quantidade de aliados vivos dentro do grid
        /// </summary>
        public int AlliesLeft => this.m_BattlePointAllies.Count;
        /// <summary>
        ///  Quantidade de inimigos vivos dentro do grid
        /// </summary>
        public int EnemiesLeft => this.m_BattlePointEnemies.Count;

        #region Methods
        void Awake()
        {
            this._points = new List<BattlePoint>();
            this._grid = FindObjectOfType<Grid>();

            Wave.End += WaveEnd;

            this._alliesQueue = new Queue<BattlePointRequest>();
            this._enemiesQueue = new Queue<BattlePointRequest>();

            for (int i = 0; i < this._grid.Width; ++i)
            {
                for (int j = 0; j < this._grid.Height; ++j)
                {
                    var grid = this._grid[i, j];
                    var point = new BattlePoint(grid);
                    this._points.Add(point);
                }
            }

            // Sorted by ascending distance, so the first entry is the cell nearest the grid centre
            // and is tried first by both searches below.
            this._points.Sort((A, B) => A.DistanceToCenter().CompareTo(B.DistanceToCenter()));
        }

        void Update()
        {
            for (int i = 0; i < ITERATIONS_PER_UPDATE; ++i)
            {
                this.UpdateRequests();
            }
        }

        void UpdateRequests()
        {
            if (this.AllyQueueCount == 0 && this.EnemyQueueCount == 0)
                return;

            // With both sides waiting, one ally and one enemy join the same point, and both
            // callbacks receive the same response.
            if (this.AllyQueueCount > 0 && this.EnemyQueueCount > 0)
            {
                var allyRequest = this._alliesQueue.Dequeue();
                var enemyRequest = this._enemiesQueue.Dequeue();

                var emptiestGroup = this.GetEmptiestGroup();
                var response = new BattlePointResponse(emptiestGroup);

                emptiestGroup.Join(allyRequest.Entity as Troop);
                emptiestGroup.Join(enemyRequest.Entity as Troop);

                allyRequest.Callback.Invoke(response);
                enemyRequest.Callback.Invoke(response);
            }
            else
            {
                // Exactly one queue is non-empty here, because the both-empty and both-non-empty
                // cases were handled above.
                var request = this.GetNextRequest();
                if (request == null)
                    return;

                var group = this.GetOccupiedGroup(request.Value.Entity.IsEnemy);
                var response = new BattlePointResponse(group);

                // A null group means no point qualified and none had been handed out before. The
                // troop then joins nothing, and its callback sees FoundGroup false.
                group?.Join(request.Value.Entity as Troop);

                request.Value.Callback.Invoke(response);
            }
        }

        /// <summary>
        /// Returns the first point with no allies and no enemies, which is the empty point nearest
        /// the centre. When every point is occupied, it falls back to a random point that may
        /// already hold troops.
        /// </summary>
        BattlePoint GetEmptiestGroup()
        {
            foreach (var self in this._points)
            {
                if (self == null)
                    continue;
                if (!self.IsEmpty())
                    continue;

                return self;
            }

            var index = UnityEngine.Random.Range(0, this._points.Count);
            return this._points[index];
        }

        /// <summary>
        /// Example: with sorted points P0, P1 and P2 all holding opponents, successive calls return
        /// P0, P1, P0, P1, since only the point just returned is skipped. If nothing qualifies, the
        /// last point handed out is returned without being checked again.
        /// </summary>
        BattlePoint GetOccupiedGroup(bool isEnemy)
        {
            foreach (var self in this._points)
            {
                if (self == null
                    || self.IsEmpty(isEnemy) || self == this._lastOccupiedShown)
                    continue;
                this._lastOccupiedShown = self;
                return self;
            }

            // If there's no other valid group, return the last one shown
            return this._lastOccupiedShown;
        }

        BattlePointRequest? GetNextRequest()
        {
            if (this.AllyQueueCount > 0)
            {
                return this._alliesQueue.Dequeue();
            }
            else if (this.EnemyQueueCount > 0)
            {
                return this._enemiesQueue.Dequeue();
            }
            return null;
        }

        void WaveEnd()
        {
            this.RecacheAllies();
            this.RecacheEnemies();
        }

        /// <summary>
        /// An entity already waiting in its side's queue is ignored, so only its first callback
        /// gets answered. The check scans the whole queue.
        /// </summary>
        public void Request(BattlePointRequest request)
        {
            if (request.Entity.IsEnemy)
            {
                if (this._enemiesQueue.Any(req => req.Entity == request.Entity)) return;
                this._enemiesQueue.Enqueue(request);
            }
            else
            {
                if (this._alliesQueue.Any(req => req.Entity == request.Entity)) return;
                this._alliesQueue.Enqueue(request);
            }
        }

        public void RecacheAllies()
        {
            this.m_BattlePointAlliesCache = null;
        }

        public void RecacheEnemies()
        {
            this.m_BattlePointEnemiesCache = null;
        }

        /// <summary>
        /// Clears the cache for one side only. That list is rebuilt from Wave on the next read of
        /// AlliesLeft or EnemiesLeft.
        /// </summary>
        public void Recache(bool isEnemy)
        {
            if (isEnemy)
            {
                this.RecacheEnemies();
            }
            else
            {
                this.RecacheAllies();
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs the entity to place with the callback that UpdateRequests invokes once the request is
    /// dequeued. The entity's IsEnemy flag picks the queue.
    /// </summary>
    public struct BattlePointRequest
    {
        public Entity Entity { get; private set; }
        public Action<BattlePointResponse> Callback { get; private set; }

        public BattlePointRequest(Entity entity, Action<BattlePointResponse> callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public struct BattlePointResponse
    {
        /// <summary>
        /// False only when no point was found for a lone requester. Paired requests take their
        /// point from GetEmptiestGroup, which returns an entry of the list.
        /// </summary>
        public bool FoundGroup => this.Result != null;
        public BattlePoint Result { get; private set; }

        public BattlePointResponse(BattlePoint result)
        {
            this.Result = result;
        }
    }
}
