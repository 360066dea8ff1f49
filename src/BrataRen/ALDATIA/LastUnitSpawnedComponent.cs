/*
 * A data-less flag component that at most one Game entity can carry at a time.
 */
using Entitas;
using Entitas.CodeGenerator;
using UnityEngine;

namespace BrataRen.ALDATIA
{
    [Game]
    [SingleEntity]
    public class LastUnitSpawnedComponent : IComponent
    {
    }
}
