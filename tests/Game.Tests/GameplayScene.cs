using System;
using Core;
using Core.Collections;
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>
    /// A run's content and the Gameplay scene as they would be held: two kings with a one-troop
    /// deck each (the player's soldier, the rival's imp), the kings and formations the shipped
    /// wave options name, the unit and effect prefabs, and the scene's camera, battle grid, hit
    /// numbers, HUD (GameplayHud), Card and one kingdom area.
    /// </summary>
    public static class GameplayScene
    {
        public static KingCollectionSo Kings;

        /// <summary>Boots the game and registers the run's assets; a run then starts with Wave.StartNewGame(0, Kings, "Gameplay").</summary>
        public static void Boot()
        {
            Host.Boot(first: "KingSelection");
            SaveSettings.Instance.TUTORIAL_ALREADY_PLAYED = true;

            Kings = Asset<KingCollectionSo>("Levels/Kings");
            GameplayHud.SetField(Kings, "_groupArray", new[]
            {
                King("KingOfNothing", CardOwnership.KingOfNothing, Unit("Soldier", 30f, 10f)),
                King("KingOfSpells", CardOwnership.KingOfSpells, Unit("Imp", 5f, 1f))
            });
            var formation = Player.CreatePrefab("Levels/Formation");
            formation.AddComponent<FormationArea>();
            GameplayHud.SetField(Asset<GameObjectCollectionSo>("Levels/Formations"), "_groupArray", new[] { formation });

            Player.CreatePrefab("Effects/Freeze").AddComponent<ParticleSystem>();
            Player.CreatePrefab("Effects/Damage").AddComponent<ParticleSystem>();
            var spawned = new EffectIdentifier();
            GameplayHud.SetField(spawned, "m_Identifier", "SpawnRandomAdjacentTroopEffect");
            GameplayHud.SetField(spawned, "m_Effect", Player.CreatePrefab("Effects/Spawned"));
            GameplayHud.SetField(Asset<GameEffectSO>("Effects/GameEffects"), "m_Ids", new[] { spawned });
            Asset<KingFramesSo>("Itens/KingFrames");

            var hitNumber = Player.CreatePrefab("Effects/HitNumber");
            new GameObject("Text", typeof(TMP_Text)).transform.SetParent(hitNumber.transform);
        }

        /// <summary>Steps frames of 1/30 s until the condition holds, for at most the given seconds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds && !condition(); t += 1f / 30f)
                Player.Step(1f / 30f);
            return condition();
        }

        /// <summary>A box collider on a child of the target that forwards the mouse events to it through SectionCollider's field (_area or _pit).</summary>
        public static void Section(Component target, string field)
        {
            var section = new GameObject("Section", typeof(BoxCollider));
            section.transform.SetParent(target.transform, false);
            GameplayHud.SetField(section.AddComponent<SectionCollider>(), field, target);
        }

        /// <summary>Moves the Input System's mouse over a world point (the camera at the origin shows 108 pixels a unit) with the left button held or not, then steps a frame.</summary>
        public static void Mouse(Vector2 world, bool pressed)
        {
            UnityEngine.InputSystem.Mouse.current.position.Set(new Vector2(960 + world.x * 108, 540 + world.y * 108));
            UnityEngine.InputSystem.Mouse.current.leftButton.Set(pressed ? 1 : 0);
            Player.Step(1f / 30f);
        }

        /// <summary>Drags a hand card as a player does: the pointer enters its button, the button goes down, the mouse moves to the world point, the button is let go there and the mouse moves off.</summary>
        public static void Drag(CardInterface card, Vector2 world)
        {
            card.Btn.SendEvent(new UnityEngine.UIElements.PointerEnterEvent());
            Mouse(new Vector2(0, -4), true);
            Mouse(new Vector2(0, -4), true);
            card.Btn.SendEvent(new UnityEngine.UIElements.PointerLeaveEvent());
            Mouse(world, true);
            Mouse(world, false);
            Mouse(world, false);
            Mouse(new Vector2(0, -4), false);
        }

        /// <summary>Presses and lets go the left button over a world point.</summary>
        public static void Click(Vector2 world)
        {
            Mouse(world, true);
            Mouse(world, false);
        }

        /// <summary>The pit at a world point, with its price text and outline, under the mouse through a section; the game's entities hold a skeleton troop.</summary>
        public static ThePit Pit(Vector2 position)
        {
            var skeleton = new GameEntity();
            GameplayHud.SetField(skeleton, "m_Name", "Skeleton");
            GameplayHud.SetField(skeleton, "m_Entity", Unit("Skeleton", 5f, 1f));
            GameplayHud.SetField(Asset<GameEntitiesSO>("Entities/GameEntities"), "m_Entities", new[] { skeleton });

            var pit = new GameObject("ThePit", typeof(SpriteRenderer), typeof(Animator));
            pit.SetActive(false);
            pit.transform.position = position;
            var price = new GameObject("PriceText", typeof(CanvasGroup), typeof(TMP_Text));
            price.transform.SetParent(pit.transform, false);
            var outline = new GameObject("Outline");
            outline.transform.SetParent(pit.transform, false);
            ThePit component = pit.AddComponent<ThePit>();
            GameplayHud.SetField(component, "m_PriceText", price.GetComponent<CanvasGroup>());
            GameplayHud.SetField(component, "m_OutlineObject", outline);
            pit.SetActive(true);
            Section(component, "_pit");
            return component;
        }

        /// <summary>The loaded Gameplay scene's objects; returns its kingdom area.</summary>
        public static KingdomArea Build()
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";

            var grid = new GameObject("Grid");
            grid.SetActive(false);
            GameplayHud.SetField(grid.AddComponent<Core.Grid>(), "m_Size", 1f);
            GameplayHud.SetField(grid.GetComponent<Core.Grid>(), "m_Offset", new Vector2(-3, -3));
            GameplayHud.SetField(grid.GetComponent<Core.Grid>(), "m_GridSize", new Vector2Int(6, 6));
            grid.AddComponent<BattlePointManager>();
            grid.SetActive(true);

            var hitSettings = ScriptableObject.CreateInstance<HitEffectSO>();
            GameplayHud.SetField(hitSettings, "m_HitEffectPrefab", Resources.Load<GameObject>("Effects/HitNumber"));
            GameplayHud.SetField(hitSettings, "m_MaxPoolSize", 4);
            var hits = new GameObject("HitEffect");
            hits.SetActive(false);
            GameplayHud.SetField(hits.AddComponent<HitEffect>(), "m_Settings", hitSettings);
            hits.SetActive(true);

            GameplayHud.Build(boot: false);
            new GameObject("Card").AddComponent<Card>();

            var area = new GameObject("KingdomArea", typeof(SpriteRenderer));
            area.SetActive(false);
            new GameObject("DamageTxt", typeof(TMP_Text)).transform.SetParent(area.transform);
            area.transform.position = new Vector3(-1, 0);
            area.SetActive(true);
            return area.AddComponent<KingdomArea>();
        }

        /// <summary>
        /// The scene's castle plot at the origin, where CastleSpawner builds the player king's castle
        /// (its card given a Castle prefab), with the spell cursor, the friendly attack area, the
        /// main and left virtual cameras and the three lives; returns the castle.
        /// </summary>
        public static CastleBase Castle(GameObject prefab = null)
        {
            if (prefab == null)
            {
                var stats = ScriptableObject.CreateInstance<EntitySo>();
                stats.MaxHP = 1f;
                stats.AttackDelay = 1f;
                prefab = Player.CreatePrefab("Buildings/Castle");
                prefab.AddComponent<SpriteRenderer>();
                GameplayHud.SetField(prefab.AddComponent<Core.Entities.Castle>(), "_config", stats);
            }
            CastleSo card = Wave.PlayerKing.Scriptable.Castle;
            card.ObjectPrefab = prefab;
            card.Configuration = prefab.GetComponent<CastleBase>().Scriptable;
            card.BuildSprites = card.FrontBuildSprites = new Sprite[0];

            new GameObject("Circle", typeof(SpriteRenderer)).transform.SetParent(new GameObject("MouseParticles", typeof(ParticleSystem)).transform);
            GameplayHud.SetField(Object.FindObjectOfType<Card>(), "_friendlyAttackArea", new GameObject("FriendlyArea").AddComponent<Core.Components.RectCollider>());
            var cameras = new GameObject("Cameras", typeof(Core.Cameras.CameraController), typeof(Cinemachine.CinemachineImpulseSource));
            GameplayHud.SetField(cameras.GetComponent<Core.Cameras.CameraController>(), "_impSource", cameras.GetComponent<Cinemachine.CinemachineImpulseSource>());
            foreach (string name in new[] { "Cine_Main", "Cine_Left" })
                new GameObject(name, typeof(Cinemachine.CinemachineVirtualCamera)).transform.SetParent(cameras.transform);
            var lives = new GameObject("PlayerLife");
            lives.SetActive(false);
            for (int i = 0; i < 3; i++)
                new GameObject("Life", typeof(SpriteRenderer), typeof(Animator)).transform.SetParent(lives.transform);
            lives.AddComponent<PlayerLife>();
            lives.SetActive(true);

            var area = new GameObject("CastleArea", typeof(SpriteRenderer));
            area.SetActive(false);
            var holder = new GameObject("Holder");
            holder.transform.SetParent(area.transform);
            new GameObject("DamageTxt", typeof(TMP_Text)).transform.SetParent(area.transform);
            GameplayHud.SetField(area.AddComponent<KingdomArea>(), "_holder", holder);
            area.SetActive(true);
            var spawner = new GameObject("CastleSpawner");
            spawner.SetActive(false);
            GameplayHud.SetField(spawner.AddComponent<CastleSpawner>(), "m_CastleArea", area.GetComponent<KingdomArea>());
            spawner.SetActive(true);
            return CastleBase.Instance;
        }

        /// <summary>The scene's day cycle over its global light, an hour a step; its Start runs the first day.</summary>
        public static DayCycle DayCycle()
        {
            var day = new GameObject("DayCycle");
            day.SetActive(false);
            GameplayHud.SetField(day.AddComponent<DayCycle>(), "_globalLight", new GameObject("GlobalLight", typeof(UnityEngine.Rendering.Universal.Light2D)).GetComponent<UnityEngine.Rendering.Universal.Light2D>());
            GameplayHud.SetField(day.GetComponent<DayCycle>(), "_lerpSpeed", 1f);
            day.SetActive(true);
            return day.GetComponent<DayCycle>();
        }

        private static KingSo King(string name, CardOwnership owner, TroopSo troop)
        {
            var castle = ScriptableObject.CreateInstance<CastleSo>();
            castle.Owner = owner;
            var deck = ScriptableObject.CreateInstance<DeckSo>();
            GameplayHud.SetField(deck, "_groupArray", new[] { new DeckEntry { Card = troop } });
            deck.StartCards_Slot01 = deck.StartCards_Slot02 = deck.StartCards_Slot03 = new CardSo[] { troop };
            var king = ScriptableObject.CreateInstance<KingSo>();
            king.name = name;
            king.Castle = castle;
            king.Deck = deck;
            return king;
        }

        /// <summary>
        /// The scene's effect pools (thunder lines, explosions, projectiles) and the particles the card effects and
        /// buildings load by id, under the loaded Gameplay scene.
        /// </summary>
        public static void Effects()
        {
            var effects = Resources.Load<GameEffectSO>("Effects/GameEffects");
            var ids = new System.Collections.Generic.List<EffectIdentifier>((EffectIdentifier[])typeof(GameEffectSO)
                .GetField("m_Ids", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(effects));
            foreach (string name in new[] { "ExplosionEffect", "ConsumeTroopEffect", "GiveRandomStackEffect", "GiveSpeedBoostToRandomAdjacentEffect", "Dust_Particles", "Shaman_Particles" })
            {
                var id = new EffectIdentifier();
                GameplayHud.SetField(id, "m_Identifier", name);
                GameplayHud.SetField(id, "m_Effect", Player.CreatePrefab("Effects/" + name));
                ids.Add(id);
            }
            GameplayHud.SetField(effects, "m_Ids", ids.ToArray());
            GameEffectSO.GetEffect("ExplosionEffect").AddComponent<SpriteRenderer>();

            var line = Player.CreatePrefab("Effects/Line");
            line.AddComponent<LineRenderer>();
            var projectile = Player.CreatePrefab("Effects/Projectile");
            projectile.AddComponent<Projectile>();
            new GameObject("Sprite", typeof(SpriteRenderer)).transform.SetParent(projectile.transform);

            Pool<ThunderEffect>(("_linePrefab", line), ("m_BlueMaterial", Activator.CreateInstance(typeof(Material), true)),
                ("m_RedMaterial", Activator.CreateInstance(typeof(Material), true)));
            Pool<CombustionEffect>();
            Pool<ProjectileEffect>(("_projectilePrefab", projectile));
        }

        private static void Pool<T>(params (string field, object value)[] fields) where T : Component
        {
            var pool = new GameObject(typeof(T).Name);
            pool.SetActive(false);
            var component = pool.AddComponent<T>();
            foreach (var (field, value) in fields)
                GameplayHud.SetField(component, field, value);
            pool.SetActive(true);
        }

        /// <summary>A melee battle troop card of cost 1 and one unit, and its unit prefab.</summary>
        internal static TroopSo Unit(string name, float hp, float strength)
        {
            var stats = ScriptableObject.CreateInstance<EntitySo>();
            stats.MaxHP = hp;
            stats.AttackStrength = strength;
            stats.AttackDelay = 0.5f;
            stats.WalkSpeed = 3f;
            stats.StopWalkDistance = 0.3f;
            stats.CriticalMultiplier = 1f;

            var prefab = Player.CreatePrefab("Units/" + name);
            prefab.AddComponent<CircleCollider2D>();
            prefab.AddComponent<Animator>();
            new GameObject("Sprite", typeof(SpriteRenderer)).transform.SetParent(prefab.transform);
            GameplayHud.SetField(prefab.AddComponent<Soldier>(), "_config", stats);

            var card = ScriptableObject.CreateInstance<TroopSo>();
            card.name = name;
            card.ObjectPrefab = prefab;
            card.FTroopCount = 1;
            card.Cost = 1;
            card.Type = EntityType.Battle;
            card.Range = EntityRange.Melee;
            return card;
        }

        private static T Asset<T>(string path) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            Player.Register(path, asset);
            return asset;
        }
    }
}
