/*
 * Loads a named scene through the TransitionManager held on the graph's blackboard and passes
 * along any scene arguments also stored there. With waitUntilSceneChange off, the action ends as
 * soon as the load is requested. With it on, OnUpdate keeps the action running until the
 * blackboard's "SceneName" value matches the requested name.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
    [Category("KOTR")]
    [Description("Change Scene")]
    public class ChangeSceneActionTask : ActionTask
    {
        public BBParameter<string> sceneName;
        public BBParameter<bool> async;
        public BBParameter<bool> waitUntilSceneChange;

        private TransitionManager TransitionManager
        {
            get { return blackboard == null ? null : blackboard.GetValue<TransitionManager>("TransitionManager"); }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "ChangeSceneActionTask::Init");
            return null;
        }

        protected override void OnExecute()
        {
            // A missing manager or an empty scene name fails the action before any load starts.
            if (TransitionManager == null || string.IsNullOrEmpty(sceneName.value))
            {
                EndAction(false);
                return;
            }
            Logger.LogUi(LogLevel.DEBUG, string.Format("ChangeSceneActionTask Loading scene ({0})", sceneName.value));

            var sceneArgs = blackboard.GetValue<UISceneArgs>("SceneArgs");
            // An absent or empty SceneArgs entry takes the plain load. Any arguments take the args
            // overload instead, which receives async.value for two of its flags.
            if (sceneArgs == null || sceneArgs.Args == null || sceneArgs.Args.Count == 0)
            {
                TransitionManager.LoadScene(sceneName.value, async.value);
            }
            else
            {
                TransitionManager.LoadSceneWithArgs(sceneName.value, false, sceneArgs.Args, async.value, async.value, null);
            }
            
            // one shot actions
            if (!waitUntilSceneChange)
                EndAction(true);
        }

        protected override void OnUpdate()
        {
            // Runs each frame only while the action is still running, and completes it once the
            // blackboard reports the requested scene as current.
            if (sceneName.value.Equals(blackboard.GetValue<string>("SceneName")))
            {
                EndAction(true);
            }
        }

    }

}
