/*
 * Each test queues the accounts server's replies, builds the master id step and ticks it until it
 * leaves running. It then checks the final state, how many requests reached the server and how far
 * apart, and the error keys the fail node left on the mediator's blackboard. The constructor
 * starts a server that records each request's time and answers from the queue, and starts the game
 * context against it. Dispose closes the server and clears the context, so each test starts from a
 * blank process state.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;
using Xunit;
using Area = Belvevik.Kotr.View.DynamicLoading.Mediators.DynamicLoadingNGUIMediator.LoadLoginErrorArea;
using Issue = Belvevik.Kotr.Events.Startup.DownloadIssueType;

namespace Belvevik.Tests.Behaviour
{
    // The login tree's retry and timeout nodes around a network node, built as DynamicLoadingNGUIMediator builds
    // its master id step (SetErrorStateOnFail(RetryNTimes(TimeoutAfterNSeconds(GetMasterId)))), with shorter times, on
    // the mediator's blackboard, against a local accounts server; the tree is ticked once a frame as the mediator ticks it.
    public class LoginRetryTests : IDisposable
    {
        /// <summary>
        /// The wait the retry node keeps between attempts; the success test checks that the gap
        /// between requests is at least this long.
        /// </summary>
        const float Delay = 0.2f;
        /// <summary>
        /// Written on the server's thread pool threads, so it is read and written under the lock on
        /// _answers.
        /// </summary>
        readonly List<float> _asked = new List<float>();
        /// <summary>
        /// A null answer leaves the request unanswered, which the timeout test relies on.
        /// </summary>
        readonly Queue<(int, object)?> _answers = new Queue<(int, object)?>();
        readonly LocalServer _accounts;
        readonly DynamicLoadingNGUIMediator _login;

        public LoginRetryTests()
        {
            _accounts = new LocalServer(r =>
            {
                // Dequeues while more than one answer is left and otherwise peeks, so the last
                // answer repeats: with a refusal queued before a success, the first request gets
                // the refusal and every later one gets the success.
                lock (_answers) { _asked.Add(Time.realtimeSinceStartup); return _answers.Count > 1 ? _answers.Dequeue() : _answers.Peek(); }
            });
            Plumbing.StartContext(_accounts.Url);
            _login = new DynamicLoadingNGUIMediator(null);
            _login.GetAccountsService().GetUserAccount().MasterSessionId = "session-1";
        }

        public void Dispose()
        {
            _accounts.Dispose();
            Plumbing.EndContext();
        }

        BehaviourState Run(int retries, float timeout, params (int, object)?[] answers)
        {
            foreach (var a in answers) _answers.Enqueue(a);
            // From the outside in: the fail node writes the error keys, the retry node repeats the
            // attempt up to retries times after Delay, and the timeout node gives up on the
            // request after timeout seconds.
            var step = new SetErrorStateOnFailBehaviourTreeNode(_login, new RetryNTimesBehaviourTreeNode(_login, retries, Delay,
                new TimeoutAfterNSecondsBehaviourTreeNode(_login, timeout, Area.LLEA_ACCOUNT_DETECTION, new GetMasterIdBehaviourTreeNode(_login)),
                DynamicLoadingNGUIMediator.FORCE_RESET_MASTER_ID_CHECK, null));
            BehaviourState state = BehaviourState.BTN_RUNNING;
            // The state is captured inside the predicate, so the first non-running result is what
            // Run returns.
            Assert.True(EngineLoop.RunUntil(() => (state = step.Update()) != BehaviourState.BTN_RUNNING, 20));
            return state;
        }

        object Board(string key) { return _login.GetValueFromBlackboard(key, null); }

        int Asked { get { lock (_answers) return _asked.Count; } }

        [Fact]
        public void ARefusedRequestIsSentAgainAfterTheDelayAndItsSuccessEndsTheStep()
        {
            // The refusal arrives as HTTP 200 with a 503 code in the body, which the tree retries.
            BehaviourState state = Run(3, 5f, (200, "{\"http_code\":503,\"code\":503,\"msg\":\"busy\"}"), (200, "{\"account\":{\"master_id\":\"master-1\"}}"));

            Assert.Equal(BehaviourState.BTN_SUCCESS, state);
            Assert.Equal(2, Asked);
            Assert.True(_asked[1] - _asked[0] >= Delay);
            Assert.Equal("master-1", _login.GetAccountsService().GetUserAccount().MasterId);
            Assert.Equal(false, Board("load_error_occured"));
        }

        [Fact]
        public void ARequestThatNeverAnswersTimesOutIsRetriedAndThenFailsTheStepWithATimeoutError()
        {
            float start = Time.realtimeSinceStartup;
            // The single null answer repeats, so every request hangs: one retry gives two attempts
            // of 0.5 s each plus one Delay, at least 1.2 s.
            BehaviourState state = Run(1, 0.5f, (ValueTuple<int, object>?)null);

            Assert.Equal(BehaviourState.BTN_FAILURE, state);
            Assert.Equal(2, Asked);
            Assert.True(Time.realtimeSinceStartup - start >= 2 * 0.5f + Delay);
            Assert.Equal(Issue.timeout, Board("load_error_type"));
            Assert.Equal(Area.LLEA_ACCOUNT_DETECTION, Board("load_error_area"));
            Assert.Equal(true, Board("load_error_occured"));
        }

        [Fact]
        public void ATransportErrorFailsTheStepAsOfflineWithoutTheTreeRetryingIt()
        {
            // An HTTP 503 with an empty body is a transport failure, reported as offline rather
            // than as a timeout.
            BehaviourState state = Run(3, 5f, (503, ""));

            Assert.Equal(BehaviourState.BTN_FAILURE, state);
            Assert.Equal(4, Asked); // the request maker's own three retries of a transport error; none by the tree
            Assert.Equal(Issue.offline, Board("load_error_type"));
            Assert.Equal(true, Board("load_error_occured"));
        }
    }
}
