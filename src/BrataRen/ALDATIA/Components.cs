/*
 * Entitas data components for the Game pool: damage, the object-pool prefab key, scale, score and
 * the view controller attached by AddViewSystem.
 */
using BrataRen.ALDATIA;
using UnityEngine;
using Entitas;
using Entitas.CodeGenerator;

namespace BrataRen.ALDATIA{
    [Game]
    public class DamageComponent : IComponent
    {
        public int value;
    }

    [Game]
    public class PrefabComponent : IComponent
    {
        /// <summary>
        /// AddViewSystem uses this name as the key into ObjectPool.
        /// </summary>
        public string name;
    }

    [Game]
    public class ScaleComponent : IComponent
    {
        public Vector3 value;
    }

    [Game]
    public class ScoreComponent : IComponent
    {
        public int score;
    }

    [Game]
    public class ViewComponent : IComponent
    {
        public IViewController controller;
    }
}
