using System;
using System.Linq;
using System.Reflection;
using Core;
using Core.Components;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>
    /// J24's run on the GameplayScene fixture: the rival's imps stand still at x = 4, kingdom areas with their
    /// holders and neighbours, the game's entities by name, and building and castle cards made as test data.
    /// </summary>
    internal static class Kinds
    {
        /// <summary>Starts a run and builds the scene with its effect pools; returns the fixture's area (at x = -1).</summary>
        public static KingdomArea Run()
        {
            GameplayScene.Boot();
            Resources.Load<GameObject>("Levels/Formation").transform.position = new Vector3(4, 0);
            Resources.Load<GameObject>("Units/Imp").GetComponent<Entity>().Scriptable.WalkSpeed = 0f;
            var entities = ScriptableObject.CreateInstance<GameEntitiesSO>();
            GameplayHud.SetField(entities, "m_Entities", new[] { Entity("Soldier", Soldier), Entity("Skeleton", GameplayScene.Unit("Skeleton", 20f, 5f)),
                Entity("Library", Card<BuildSo, Building>("Library", Stats())) });
            Player.Register("Entities/GameEntities", entities);

            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            new GameObject("Holder").transform.SetParent(area.transform, false);
            GameplayHud.SetField(area, "_holder", area.transform.Find("Holder").gameObject);
            GameplayScene.Effects();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            return area;
        }

        /// <summary>The player's soldier card (30 HP, 10 strength).</summary>
        public static TroopSo Soldier => (TroopSo)GameplayScene.Kings[0].Deck.GroupArray[0].Card;

        /// <summary>A vault card: a building that does nothing in the wave.</summary>
        public static BuildSo Vault => Card<BuildSo, Vault>("Vault", Stats(projectile: false));

        /// <summary>Another kingdom area at the position, next to the given ones (both ways).</summary>
        public static KingdomArea Area(Vector3 position, params KingdomArea[] adjacents)
        {
            var go = new GameObject("KingdomArea", typeof(SpriteRenderer));
            go.SetActive(false);
            go.transform.position = position;
            new GameObject("DamageTxt", typeof(TMP_Text)).transform.SetParent(go.transform, false);
            var holder = new GameObject("Holder");
            holder.transform.SetParent(go.transform, false);
            var area = go.AddComponent<KingdomArea>();
            GameplayHud.SetField(area, "_holder", holder);
            GameplayHud.SetField(area, "_adjacents", adjacents);
            go.SetActive(true);
            foreach (KingdomArea adjacent in adjacents)
                GameplayHud.SetField(adjacent, "_adjacents", adjacent.Adjacents.Append(area).ToArray());
            return area;
        }

        public static EntitySo Stats(float strength = 0f, float delay = 1f, float splash = 0f, bool projectile = true)
        {
            var stats = ScriptableObject.CreateInstance<EntitySo>();
            stats.MaxHP = 100f;
            stats.AttackStrength = strength;
            stats.AttackDelay = delay;
            stats.StopWalkDistance = 20f;
            stats.ProjectileRange = splash;
            stats.ProjectileBased = projectile;
            stats.ProjDuration = 0.01f;
            stats.ProjectileSize = 1f;
            stats.CriticalMultiplier = 1f;
            return stats;
        }

        /// <summary>A building or castle card whose prefab carries the entity <typeparamref name="TEntity"/>.</summary>
        public static TCard Card<TCard, TEntity>(string name, EntitySo stats, Action<TEntity> setup = null)
            where TCard : BuildSo where TEntity : Entity
        {
            GameObject prefab = Player.CreatePrefab("Buildings/" + name);
            prefab.AddComponent<SpriteRenderer>();
            prefab.AddComponent<Animator>();
            var entity = prefab.AddComponent<TEntity>();
            GameplayHud.SetField(entity, "_config", stats);
            setup?.Invoke(entity);
            var card = ScriptableObject.CreateInstance<TCard>();
            card.name = name;
            card.ObjectPrefab = prefab;
            card.Configuration = stats;
            return card;
        }

        /// <summary>
        /// The player's castle of kind <typeparamref name="T"/> on the fixture's castle plot (its friendly attack area
        /// over the whole field), as CastleSpawner gives it.
        /// </summary>
        public static T Castle<T>(EntitySo stats, CardOwnership owner, Action<T> setup = null) where T : CastleBase
        {
            Player.CreatePrefab("Effects/KingOfNothingAttack");
            Wave.PlayerKing.Scriptable.Castle.Owner = owner;
            var castle = (T)GameplayScene.Castle(Card<CastleSo, T>(typeof(T).Name, stats, setup).ObjectPrefab);
            GameplayHud.SetField(Object.FindObjectOfType<RectCollider>(), "_size", new Vector2(20, 20));
            return castle;
        }

        /// <summary>Drops the card on the area as CardUI raises Place on a drop; it uses the turn.</summary>
        public static void Place(KingdomArea area, CardSo card)
        {
            Core.Card.Selected = new CardInterface(card, Wave.PlayerKing.Scriptable);
            area._goingToPlace = true;
            ((Action)typeof(CardUI).GetField("Place", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))();
            Core.Card.Selected = null;
        }

        /// <summary>The plot damage the area's counter shows.</summary>
        public static string Damage(KingdomArea area) => area.transform.Find("DamageTxt").GetComponent<TMP_Text>().text;

        public static Entity[] Enemies => Wave.Enemies.Where(e => e.IsAlive).ToArray();

        private static GameEntity Entity(string name, CardSo card)
        {
            var entity = new GameEntity();
            GameplayHud.SetField(entity, "m_Name", name);
            GameplayHud.SetField(entity, "m_Entity", card);
            return entity;
        }
    }
}
