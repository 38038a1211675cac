/*
 * The tests build a Context, map a command and mediator handlers to event names, dispatch events
 * and check what ran. Delivery is by event name, so an event with another name must reach nothing
 * mapped.
 */
using Belvevik.RoboPuppy;
using Xunit;

namespace Belvevik.Tests.Parts
{
    // 005's event bus, commands and mediators.
    public class EventBusTests
    {
        /// <summary>
        /// Counts its Execute calls so the test can tell how often dispatch ran it.
        /// </summary>
        class CountCommand : Command
        {
            public int Runs;
            public override void Execute(Event evt) { Runs++; }
        }

        [Fact]
        public void DispatchRunsTheMappedCommandAndReachesAMediatorsHandler()
        {
            var context = new Context();
            var command = new CountCommand();
            context.EventBus.MapCommand("built", command);
            var mediator = new Mediator(context);
            Event seen = null;
            mediator.AddContextHandler("built", e => seen = e);

            var evt = new Event("built");
            context.Dispatch(evt);
            // This name is mapped to nothing, so the count must stay at one.
            context.Dispatch(new Event("other"));

            Assert.Equal(1, command.Runs);
            // The handler must get the very instance that was dispatched.
            Assert.Same(evt, seen);
        }

        [Fact]
        public void UnregisteredMediatorNoLongerHearsAndAThrowingHandlerIsContained()
        {
            var context = new Context();
            var mediator = new Mediator(context);
            int calls = 0;
            mediator.AddContextHandler("tick", e => calls++);
            context.MapHandler("boom", e => throw new System.InvalidOperationException());

            // Removes the mediator's handlers, so the tick dispatch below reaches nothing.
            mediator.UnRegisterEvents(null);
            context.Dispatch(new Event("tick"));
            // An exception escaping Dispatch would fail the test, so reaching the assertion shows
            // that it was contained.
            context.Dispatch(new Event("boom"));

            Assert.Equal(0, calls);
        }
    }
}
