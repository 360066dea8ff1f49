/*
 * Holds a tutorial trigger id that TutorialSystem passes to TutorialController.
 */
using Entitas;
using Entitas.CodeGenerator;

namespace BrataRen.ALDATIA
{
    [Game]
    public class TutorialComponent : IComponent
    {
        public string id;

    }
}
