using System.Collections.Generic;
using System.Linq;
using Entitas;
using UnityEngine;

namespace BrataRen.ALDATIA
{
    /// <summary>
    /// The base of the match's systems that work on the pool.
    /// </summary>
    public abstract class PoolSystem : ISetPool
    {
        protected Pool pool;

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }

        /// <summary>
        /// Sends the entity's view back to the pool and destroys the entity.
        /// </summary>
        protected void Remove(Entity entity)
        {
            if (entity.hasView)
            {
                entity.view.controller.Reset();
                ObjectPool.GetInstance().ReturnObject(entity.view.controller.gameObject);
            }
            pool.DestroyEntity(entity);
        }

        /// <summary>
        /// The launched line: its units and heroes.
        /// </summary>
        protected Entity[] Units()
        {
            return pool.GetEntities(GameMatcher.Unit).Concat(pool.GetEntities(GameMatcher.HeroUnit)).ToArray();
        }
    }

    /// <summary>
    /// The commander with the stage's health, the aim, the commander's heroes, a Tutorial entity for
    /// each uncompleted in-game tutorial whose trigger this match fired, then the first spawn.
    /// </summary>
    public class InitializeGameSystem : PoolSystem, IInitializeSystem
    {
        public void Initialize()
        {
            GameData game = GameUtils.game;
            CommanderData commander = game.player.commander;
            pool.CreateEntity().IsCommander(true).AddHealth(game.world.stage.commanderHealth);
            pool.ReplaceGameData(Vector3.up);
            if (commander.frontlineHero != null)
                pool.ReplaceFrontlineHeroUnit(commander.frontlineHero);
            if (commander.backsideHero != null)
                pool.ReplaceBacksideHeroUnit(commander.backsideHero);
            foreach (TutorialData tutorial in game.player.tutorials)
                if (tutorial.type.Equals("game") && !tutorial.isCompleted && TutorialController.context.HasTrigger(tutorial.trigger))
                    pool.CreateEntity().AddTutorial(tutorial.trigger);
            pool.ReplaceGameStatus(GameStatus.ENEMIES_SPAWNING);
        }
    }

    /// <summary>
    /// On ENEMIES_SPAWNING every enemy marches a row down; one that reaches the wall hits the
    /// commander and is removed. While waves remain, a row of four spawns at the top.
    /// </summary>
    public class EnemySystem : PoolSystem, IExecuteSystem
    {
        public const float SPAWN_Y = 3f;
        public const float ROW_HEIGHT = 3f;
        public const int ENEMY_DAMAGE = 10;
        public const int ENEMY_REWARD = 5;

        public void Execute()
        {
            if (pool.gameStatus.value != GameStatus.ENEMIES_SPAWNING)
                return;
            StageData stage = GameUtils.game.world.stage;
            Entity commander = pool.commanderEntity;
            foreach (Entity enemy in pool.GetEntities(GameMatcher.Enemy))
            {
                Vector3 position = enemy.position.value;
                position.y -= ROW_HEIGHT;
                if (position.y > Constants.COMMANDER_Y)
                {
                    enemy.ReplacePosition(position);
                    continue;
                }
                commander.ReplaceHealth(commander.health.value - enemy.enemy.data.damage);
                commander.ReplaceHitWave(stage.currentWaveIndex);
                Remove(enemy);
                // Marked before StageSystem runs this frame, so a wall that falls with the last
                // enemies is a loss and not a cleared stage.
                commander.isDead = commander.health.value <= 0;
            }
            if (stage.currentWaveIndex < stage.waveCount)
            {
                for (int i = 0; i < 4; i++)
                {
                    var data = new EnemyData
                    {
                        prefab = stage.currentWaveIndex == 1 && i == 0 ? "ChestEnemy" : "Enemy_1x1",
                        health = stage.level,
                        damage = ENEMY_DAMAGE,
                        currencyReward = ENEMY_REWARD
                    };
                    pool.CreateEntity().AddEnemy(data).AddHealth(data.health)
                        .AddPosition(new Vector3(2.5f * i - 3.75f, SPAWN_Y, Constants.ENEMY_Z))
                        .AddPrefab(data.prefab)
                        .isShield = i == 0 && stage.level >= Constants.SHIELD_ENEMY_START_LEVEL;
                }
                stage.currentWaveIndex++;
            }
            pool.ReplaceGameStatus(GameStatus.INIT);
        }
    }

    public class PositionSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return Matcher.AllOf(GameMatcher.Position, GameMatcher.View).OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities)
                entity.view.controller.gameObject.transform.position = entity.position.value;
        }
    }

    /// <summary>
    /// Hands a new Force to the view's Rigidbody2D.
    /// </summary>
    public class ForceSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return Matcher.AllOf(GameMatcher.Force, GameMatcher.View).OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                Rigidbody2D body = entity.view.controller.gameObject.GetComponent<Rigidbody2D>();
                if (body != null)
                    body.AddForce(entity.force.direction * entity.force.value);
            }
        }
    }

    /// <summary>
    /// A unit's hit lowers its target's health by the unit's damage.
    /// </summary>
    public class AttackCheckSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return GameMatcher.Attack.OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities.Where(e => e.hasAttack))
            {
                Entity target = entity.attack.target;
                if (target.hasHealth)
                    target.ReplaceHealth(target.health.value - entity.damage.value);
                entity.RemoveAttack();
            }
        }
    }

    /// <summary>
    /// An entity at no health is dead; a dead enemy's reward goes to the stage's chest.
    /// </summary>
    public class HealthSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return GameMatcher.Health.OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities.Where(e => e.health.value <= 0 && !e.isDead))
            {
                entity.isDead = true;
                if (entity.hasEnemy)
                    StageUtils.AddSoftCurrencyToChest(entity.enemy.data.currencyReward);
            }
        }
    }

    public class HealthIndicatorSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return Matcher.AllOf(GameMatcher.Commander, GameMatcher.Health).OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            PlayerUtils.UpdateHealthContext(entities[0].health.value);
        }
    }

    /// <summary>
    /// A dead chest enemy drops the stage's chest; its key flies up, and then the key animation is
    /// finished.
    /// </summary>
    public class ChestSystem : IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return Matcher.AllOf(GameMatcher.Enemy, GameMatcher.Dead).OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            StageData stage = GameUtils.game.world.stage;
            foreach (Entity entity in entities.Where(e => e.enemy.data.prefab == "ChestEnemy"))
            {
                stage.isChestDropped = true;
                GameObject key = ObjectPool.GetInstance().GetObject("BW_Key_InGame");
                key.transform.position = entity.position.value;
                LeanTween.moveLocalY(key, key.transform.localPosition.y + 2f, Constants.CHESTANIM_TIME4).setOnComplete(delegate
                {
                    ObjectPool.GetInstance().ReturnObject(key);
                    stage.isKeyAnimationFinished = true;
                });
            }
        }
    }

    /// <summary>
    /// Dead enemies' views go back to the pool and their entities are destroyed.
    /// </summary>
    public class CheckFallSystem : PoolSystem, IReactiveSystem
    {
        public TriggerOnEvent trigger
        {
            get { return Matcher.AllOf(GameMatcher.Enemy, GameMatcher.Dead).OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities)
                Remove(entity);
        }
    }

    /// <summary>
    /// An attack lasts at most the base duration and a step per unit; then the units are removed.
    /// </summary>
    public class AutomaticEndAttackSystem : PoolSystem, IExecuteSystem
    {
        private float attackTime;

        public void Execute()
        {
            attackTime = pool.gameStatus.value == GameStatus.PLAYER_ATTACKING ? attackTime + Time.deltaTime : 0;
            Entity[] units = Units();
            if (attackTime > Constants.CANCEL_ANIM_TIME_BASEDURATION + Constants.CANCEL_ANIM_TIME_BYUNIT * units.Length)
            {
                foreach (Entity unit in units)
                    Remove(unit);
                pool.ReplaceGameStatus(GameStatus.PLAYER_ATTACK_OVER);
            }
        }
    }

    /// <summary>
    /// When an attack's time passes the start time, fast forward turns on and speeds up its units' bodies once.
    /// </summary>
    public class AutomaticFastForwardSystem : PoolSystem, IExecuteSystem
    {
        private float attackTime;

        public void Execute()
        {
            float before = attackTime;
            attackTime = pool.gameStatus.value == GameStatus.PLAYER_ATTACKING ? attackTime + Time.deltaTime : 0;
            if (attackTime < Constants.AUTOMATIC_FASTFORWARD_START_TIME || before >= Constants.AUTOMATIC_FASTFORWARD_START_TIME)
                return;
            pool.enableFastForward = true;
            foreach (Entity unit in Units().Where(u => u.hasView))
                unit.view.controller.gameObject.GetComponent<Rigidbody2D>().velocity *= Constants.AUTOMATIC_FASTFORWARD_VELOCITY_MULTIPLIER;
        }
    }

    // Named by GameController; what they do is not known.
    public class EnemyVisualSystem : ISystem { }
    public class EnemyHealthBarColorSystem : ISystem { }
    public class GridSystem : ISystem { }
    public class EnemySpawnParticleSystem : ISystem { }
    public class HeroUnitSystem : ISystem { }
    public class BallsTurnedSystem : ISystem { }
    public class BringDownBallsSystem : ISystem { }
    public class LastHitSystem : ISystem { }
    public class LastEnemySystem : ISystem { }
    public class HighlightPowerUpSystem : ISystem { }
    public class FallSystem : ISystem { }
    public class PoisonHeroSystem : ISystem { }
    public class NinjaDamageSystem : ISystem { }
    public class JuggernautDamageSystem : ISystem { }
    public class StormcallerHeroSystem : ISystem { }
    public class LightningStrikePowerUpSystem : ISystem { }
    public class MeteorStrikePowerUpSystem : ISystem { }
}
