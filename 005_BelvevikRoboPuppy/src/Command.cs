/*
 * Base action an event bus runs for its mapped event type.
 */
namespace Belvevik.RoboPuppy
{
    public abstract class Command
    {
        public abstract void Execute(Event evt);
    }
}
