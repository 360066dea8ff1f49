/*
 * A data-less single-entity flag. The "enable" prefix produces the pool.enableFastForward property
 * that StageSystem switches off.
 */
using Entitas;
using Entitas.CodeGenerator;
using UnityEngine;

namespace BrataRen.ALDATIA
{
    [Game]
    [SingleEntity]
    [Entitas.CodeGenerator.CustomPrefix("enable")]
    public class FastForwardComponent : IComponent
    {
    }
}
