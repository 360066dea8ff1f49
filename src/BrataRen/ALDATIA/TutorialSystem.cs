/*
 * A reactive system that runs when a GameStatus component is added. It fires the id of every
 * Tutorial entity as a tutorial trigger, but only while the commander exists, has health above 0
 * and the status is INIT.
 */
using Entitas;
using UnityEngine;
using System.Collections.Generic;

namespace BrataRen.ALDATIA
{
    public class TutorialSystem : IReactiveSystem, ISetPool
    {
        Pool pool;

        public TriggerOnEvent trigger
        {
            get { return GameMatcher.GameStatus.OnEntityAdded(); }
        }

        public void Execute(List<Entity> entities)
        {
            // The commander null check comes first, so health is never read on a missing
            // commander.
            if (pool.commanderEntity != null && pool.commanderEntity.health.value > 0 && pool.gameStatus.value == GameStatus.INIT)
            {
                Entity[] tutorials = pool.GetEntities(GameMatcher.Tutorial);
                foreach (var tutorial in tutorials)
                {
                    TutorialController.context.AddTrigger(tutorial.tutorial.id);
                }
            }
        }

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }
    }
}
