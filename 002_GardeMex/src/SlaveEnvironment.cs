/*
 * Subclass of AsynchronousEnvironment that adds no members or behaviour.
 */
using StateMachine;

namespace GardeMex
{
    public class SlaveEnvironment : AsynchronousEnvironment
    {
        public SlaveEnvironment()
        {
        }

    }
}
