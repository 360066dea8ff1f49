/*
 * An Entitas reactive system that gives each entity gaining a Prefab component a pooled GameObject
 * as its view. Views are parented under a "Game Views" container and start hidden. TearDown resets
 * each view and returns it to the object pool. SetPool and Initialize must run before Execute,
 * because Execute uses both pool and _container.
 */
using System.Collections.Generic;
using UnityEngine;
using Entitas;

namespace BrataRen.ALDATIA
{
    public class AddViewSystem : IReactiveSystem, IInitializeSystem, ITearDownSystem, ISetPool
    {
        Pool pool;

        public Transform _container;
        public TriggerOnEvent trigger
        {
            get { return GameMatcher.Prefab.OnEntityAdded(); }
        }

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }

        public void Initialize()
        {
            _container = new GameObject("Game Views").transform;
        }

        public void Execute(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                // entity.prefab.name is the key registered with the object pool in
                // Main.initializeObjectPool.
                GameObject gameObject = ObjectPool.GetInstance().GetObject(entity.prefab.name);
                // Passing worldPositionStays false keeps the prefab's local transform under the
                // container.
                gameObject.transform.SetParent(_container, false);

                if (entity.hasScale)
                {
                    gameObject.transform.localScale = entity.scale.value;
                }

                gameObject.Link(entity, pool);
                // The view is read as an IViewController component on the pooled object. The
                // shield step below and the Show call both go through it.
                entity.AddView(gameObject.GetComponent<IViewController>());

                if (entity.isShield && entity.hasView && entity.hasEnemy)
                {
                    entity.view.controller.gameObject.GetComponent<EnemyViewController>().AddShield();
                }
                entity.view.controller.Show(false);
            }
        }

        public void TearDown()
        {
            // Only entities that currently hold a View component are reset and returned to the
            // pool.
            Group group = pool.GetGroup(GameMatcher.View);
            Entity[] entities = group.GetEntities();

            foreach (Entity entity in entities)
            {
                entity.view.controller.Reset();
                ObjectPool.GetInstance().ReturnObject(entity.view.controller.gameObject);
            }
        }
    }
}
