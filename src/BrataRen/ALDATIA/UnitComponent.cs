/*
 * Holds the UnitData of a regular unit entity. UnitSystem.CreateUnit adds it, while hero units get
 * a HeroUnit component instead.
 */
using BrataRen.ALDATIA;
using UnityEngine;
using Entitas;
using Entitas.CodeGenerator;

namespace BrataRen.ALDATIA
{
    [Game]
    public class UnitComponent : IComponent
    {
        public UnitData data;
    }
}
