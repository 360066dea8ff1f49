/*
 * Spawns the player's attack column when the game status is PLAYER_START_ATTACK. The order is an
 * optional frontline hero, frontline units, backside units, then an optional backside hero, each
 * in a slot behind the commander. It marks the last spawned entity with LastUnit, records the
 * attack and switches the status to PLAYER_ATTACKING, so later frames do not spawn again.
 */
using Entitas;
using UnityEngine;

namespace BrataRen.ALDATIA
{
    public class UnitSystem : IExecuteSystem, ISetPool
    {
        private Pool pool;

        public UnitSystem() {}

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }

        public void Execute()
        {
            if(pool.gameStatus.value == GameStatus.PLAYER_START_ATTACK)
            {
                UnitViewController.didFirstUnitComeBack = false;

                Entity lastEntity = null;

                int counter = 0;

                if(pool.hasFrontlineHeroUnit)
                {
                    lastEntity = CreateHeroUnit(pool.frontlineHeroUnit.value, pool.gameData.attackDirection, GetPosition(counter));
                    // The frontline hero takes two slots.
                    counter += 2;
                }

                foreach (UnitData unit in UnitUtils.GetUnits(UnitType.Frontline))
                {
                    lastEntity = CreateUnit(unit, GetPosition(counter));
                    counter++;
                } 

                foreach (UnitData unit in UnitUtils.GetUnits(UnitType.Backside))
                {
                    lastEntity = CreateUnit(unit, GetPosition(counter));
                    counter++;
                } 

                if(pool.hasBacksideHeroUnit)
                {
                    // One empty slot is left before the backside hero. For example, a frontline
                    // hero, 3 frontline and 2 backside units fill slots 0, 2-4 and 5-6, so the
                    // backside hero lands in slot 8.
                    counter += 1;
                    lastEntity = CreateHeroUnit(pool.backsideHeroUnit.value, pool.gameData.attackDirection, GetPosition(counter));
                    counter++;
                }


                // lastEntity is the last entity created in the order above. At least one unit or
                // hero must have been spawned, because it is used here without a check.
                lastEntity.IsLastUnit(true);

                pool.ReplaceGameStatus(GameStatus.PLAYER_ATTACKING);

                StageUtils.IncreaseAttackCount();
            }
        }

        private Vector3 GetPosition(int counter)
        {
            // Each slot is 2.3 units back along attackDirection from the commander. For example,
            // slot 2 with direction (1,0,0) sits 4.6 behind on x. Z is then forced to UNIT_Z.
            Vector3 position = GameUtils.game.player.commander.position
                                - counter * pool.gameData.attackDirection * 2.3f;
            position.z = Constants.UNIT_Z;

            return position;
        }

        public Entity CreateHeroUnit(HeroUnitData heroUnit, Vector3 direction, Vector3 position)
        {
            var unitEntity = pool.CreateEntity()
                .AddHeroUnit(heroUnit)
                .AddForce(900, direction)
                .AddPosition(position)
                .AddDamage(heroUnit.Damage)
                .AddScale(new Vector3(1.5f, 1.5f, 2f))
                .AddPrefab(heroUnit.prefab);

            StageUtils.UseHeroUnit(heroUnit.id, heroUnit.level);

            return unitEntity;
        }

        public Entity CreateUnit(UnitData unit, Vector3 position)
        {
            var unitEntity = pool.CreateEntity()
                .AddUnit(unit)
                .AddForce(Constants.UNIT_START_FORCE * unit.speed, pool.gameData.attackDirection)
                .AddPosition(position)
                .AddDamage(unit.damage)
                .AddScale(new Vector3(1.5f, 1.5f, 2f))
                .AddPrefab(unit.prefab);

            return unitEntity;
        }
    }
}
