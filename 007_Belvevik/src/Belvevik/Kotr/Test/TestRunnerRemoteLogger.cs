using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Test
{
    /// <summary>
    /// Reports each finished test step, as "teststory.step.INDEX_of_COUNT.NAME", to the accounts
    /// server through the metrics events, and to the log.
    /// </summary>
    public class TestRunnerRemoteLogger
    {
        private readonly int _stepCount;

        public TestRunnerRemoteLogger(int stepCount)
        {
            _stepCount = stepCount;
        }

        public void SendStepCompletionLog(int stepIndex, string stepName)
        {
            string eventName = string.Format("teststory.step.{0}_of_{1}.{2}", stepIndex + 1, _stepCount, stepName);
            Logger.LogUi(LogLevel.INFO, eventName);

            if (ClientSingleton.Instance.MetricsManager != null)
            {
                ClientSingleton.Instance.MetricsManager.SendMetricsEvent(eventName);
            }
        }
    }
}
