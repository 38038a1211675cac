/*
 * Checks the tutorial tree's composite and decorator nodes in isolation by ticking them directly
 * over scripted Leaf children. Each check reads back the returned state and each leaf's tick and
 * reset counts. No engine or context is set up, and each test builds its own nodes, so no state is
 * shared between tests.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Utility.BehaviourTree;
using Xunit;
using S = Belvevik.Kotr.Utility.BehaviourTree.BehaviourState;

namespace Belvevik.Tests.Behaviour
{
    // The tutorial behaviour tree's composites and decorators (007 Kotr/Utility/BehaviourTree), ticked as TutorialManager
    // ticks its root, over leaves that succeed, fail or run.
    public class TutorialTreeTests
    {
        // A leaf that answers its states in turn (the last one from then on) and counts its ticks and resets.
        sealed class Leaf : IBehaviourTreeNode
        {
            readonly S[] _states;
            public int Ticks, Resets;
            public Leaf(params S[] states) { _states = states; }
            /// <summary>
            /// Indexes by the tick count before incrementing it, capped at the last state:
            /// Leaf(RUNNING, FAILURE, SUCCESS) gives running, failure, success, then success on
            /// every later tick.
            /// </summary>
            public S Update() { return _states[System.Math.Min(Ticks++, _states.Length - 1)]; }
            /// <summary>
            /// Only counts resets; the states answered are unchanged, since Ticks is not cleared.
            /// </summary>
            public void ResetState() { Resets++; }
        }

        /// <summary>
        /// Wraps the nodes in the list that the composite constructors take.
        /// </summary>
        static List<IBehaviourTreeNode> L(params IBehaviourTreeNode[] nodes) { return new List<IBehaviourTreeNode>(nodes); }

        [Fact]
        public void ASequenceStopsAtARunningOrFailingChildAndSucceedsWhenAllDo()
        {
            Leaf first = new Leaf(S.BTN_SUCCESS), second = new Leaf(S.BTN_RUNNING, S.BTN_FAILURE, S.BTN_SUCCESS), third = new Leaf(S.BTN_SUCCESS);
            var sequence = new SequenceBehaviourTreeNode(L(first, second, third));

            // The first child succeeds and the second runs, so the sequence runs.
            Assert.Equal(S.BTN_RUNNING, sequence.Update());
            Assert.Equal(S.BTN_FAILURE, sequence.Update());
            // The failing second child stops the sequence before it reaches the third.
            Assert.Equal(0, third.Ticks);
            Assert.Equal(S.BTN_SUCCESS, sequence.Update());
            // The first child is ticked again on every update, so the sequence restarts from its
            // first child each tick; the third child is reached only on the last.
            Assert.Equal((3, 1), (first.Ticks, third.Ticks));
        }

        [Fact]
        public void SucceedOnceKeepsASequencesDoneStepsFromRunningAgain()
        {
            Leaf step = new Leaf(S.BTN_SUCCESS), wait = new Leaf(S.BTN_RUNNING, S.BTN_RUNNING, S.BTN_SUCCESS);
            var once = new SucceedOnceDecoratorBehaviourTreeNode(step);
            var sequence = new SequenceBehaviourTreeNode(L(once, wait));

            // wait runs twice and then succeeds, so this takes three updates, yet the decorator
            // ticks step only once.
            while (sequence.Update() == S.BTN_RUNNING) { }
            Assert.Equal(1, step.Ticks);

            // Resetting the decorator passes the reset to step (Resets 1) and lets it be ticked
            // again.
            once.ResetState();
            sequence.Update();
            Assert.Equal((2, 1), (step.Ticks, step.Resets));
        }

        [Fact]
        public void APriorityTakesTheFirstChildThatSucceedsOrRunsAndResetsAChildItSwitchesTo()
        {
            Leaf guarded = new Leaf(S.BTN_FAILURE, S.BTN_SUCCESS), fallback = new Leaf(S.BTN_RUNNING);
            var priority = new PriorityBehaviourTreeNode(L(guarded, fallback));

            // guarded fails on its first tick, so fallback is taken and runs.
            Assert.Equal(S.BTN_RUNNING, priority.Update());
            Assert.Equal(S.BTN_SUCCESS, priority.Update());
            // On the second tick guarded succeeds, fallback is not ticked again, and guarded is
            // reset once as it is switched to.
            Assert.Equal((1, 1), (fallback.Ticks, guarded.Resets));

            var none = new PriorityBehaviourTreeNode(L(new Leaf(S.BTN_FAILURE), new Leaf(S.BTN_FAILURE)));
            Assert.Equal(S.BTN_FAILURE, none.Update());
        }

        [Fact]
        public void AConcurrentNodeTicksEveryChildRunsWhileOneRunsAndIsSkippedWhenItsFirstChildFails()
        {
            Leaf guard = new Leaf(S.BTN_SUCCESS), marker = new Leaf(S.BTN_RUNNING), other = new Leaf(S.BTN_SUCCESS);
            // marker runs, yet other is still ticked on the same update.
            Assert.Equal(S.BTN_RUNNING, new ConcurrentBehaviourTreeNode(L(guard, marker, other)).Update());
            Assert.Equal(1, other.Ticks);

            Leaf after = new Leaf(S.BTN_RUNNING);
            // A failing first child ends the node with success before any other child is ticked.
            Assert.Equal(S.BTN_SUCCESS, new ConcurrentBehaviourTreeNode(L(new Leaf(S.BTN_FAILURE), after)).Update());
            Assert.Equal(0, after.Ticks);

            // A later failing child fails the node, and the child after it is not ticked.
            Assert.Equal(S.BTN_FAILURE, new ConcurrentBehaviourTreeNode(L(new Leaf(S.BTN_SUCCESS), new Leaf(S.BTN_FAILURE), after)).Update());
            Assert.Equal(0, after.Ticks);
        }

        [Fact]
        public void TheFailureDecoratorsTurnAFailureIntoSuccessOrRunningByTheirRule()
        {
            // Failure becomes success, while the don't-retry failure passes through unchanged.
            Assert.Equal(S.BTN_SUCCESS, new IgnoreFailDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE)).Update());
            Assert.Equal(S.BTN_FAILURE_DONT_RETRY, new IgnoreFailDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE_DONT_RETRY)).Update());
            // Failure becomes running, so the decorator holds its parent where it is.
            Assert.Equal(S.BTN_RUNNING, new BlockingDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE)).Update());

            var onceDone = new IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE, S.BTN_SUCCESS, S.BTN_FAILURE));
            // Failures pass through until the child has once succeeded; after that a failure
            // becomes success.
            Assert.Equal(new[] { S.BTN_FAILURE, S.BTN_SUCCESS, S.BTN_SUCCESS }, new[] { onceDone.Update(), onceDone.Update(), onceDone.Update() });

            // With a running conditional node the failure becomes running; with a failing one the
            // failure stands.
            Assert.Equal(S.BTN_RUNNING, new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE), new Leaf(S.BTN_RUNNING)).Update());
            Assert.Equal(S.BTN_FAILURE, new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE), new Leaf(S.BTN_FAILURE)).Update());
        }

        [Fact]
        public void TheLogicalNodesNeedOneOrBothChildrenToSucceedAndCountRunningAsFailure()
        {
            Assert.Equal(S.BTN_SUCCESS, new LogicalOrDecoratorBehaviourTreeNode(new Leaf(S.BTN_FAILURE), new Leaf(S.BTN_SUCCESS)).Update());
            // Running children count as failures, so the or fails.
            Assert.Equal(S.BTN_FAILURE, new LogicalOrDecoratorBehaviourTreeNode(new Leaf(S.BTN_RUNNING), new Leaf(S.BTN_RUNNING)).Update());
            Assert.Equal(S.BTN_SUCCESS, new LogicalAndBehaviourTreeNode(new Leaf(S.BTN_SUCCESS), new Leaf(S.BTN_SUCCESS)).Update());
            Assert.Equal(S.BTN_FAILURE, new LogicalAndBehaviourTreeNode(new Leaf(S.BTN_SUCCESS), new Leaf(S.BTN_RUNNING)).Update());
        }
    }
}
