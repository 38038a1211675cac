/*
 * Leaves the current additive scene through the blackboard's TransitionManager. The scene's name
 * is remembered before exiting. With waitUntilSceneChange on, OnUpdate uses that name to keep the
 * action running until the blackboard's "SceneName" no longer equals it.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
    [Category("KOTR")]
    [Description("Exit Additive Scene")]
    public class ExitAdditiveSceneActionTask : ActionTask
    {
        public BBParameter<bool> waitUntilSceneChange;
        /// <summary>
        /// Set in OnExecute before the exit is requested; OnUpdate compares against it.
        /// </summary>
        private string _additiveSceneName;

        private TransitionManager TransitionManager
        {
            get { return blackboard == null ? null : blackboard.GetValue<TransitionManager>("TransitionManager"); }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "ExitAdditiveSceneActionTask::Init");
            return null;
        }

        protected override void OnExecute()
        {
            // Fails when there is no manager or the current scene is not additive, so nothing is
            // exited.
            if (TransitionManager == null || !TransitionManager.IsCurrentSceneAdditive())
            {
                EndAction(false);
                return;
            }
            _additiveSceneName = TransitionManager.GetCurrentSceneName();
            Logger.LogUi(LogLevel.DEBUG, string.Format("ExitAdditiveSceneActionTask Exiting additive scene now ({0})", _additiveSceneName));

            TransitionManager.ExitAdditiveScene();

            // one shot actions
            if (!waitUntilSceneChange)
                EndAction(true);
        }

        protected override void OnUpdate()
        {
            // Ends as soon as the blackboard reports any scene other than the one that was exited.
            if (!_additiveSceneName.Equals(blackboard.GetValue<string>("SceneName")))
            {
                EndAction(true);
            }
        }

    }

}
