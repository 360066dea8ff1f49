/*
 * A single-entity flag that UnitSystem puts on the last entity it spawns in an attack.
 */
using Entitas;
using Entitas.CodeGenerator;
using UnityEngine;

namespace BrataRen.ALDATIA
{
    [Game]
    [SingleEntity]
    public class LastUnitComponent : IComponent
    {
    }
}
