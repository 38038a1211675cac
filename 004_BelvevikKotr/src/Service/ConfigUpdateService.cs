/*
 * Watches ConfigUpdate models and reloads the static model through GameService whenever the
 * reported config hash differs from the last one seen.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Server.Core;

namespace Belvevik.Kotr.Service
{
    public class ConfigUpdateService : GSService
    {
        /// <summary>
        /// Null until the first update arrives.
        /// </summary>
        private string _configHash;
        public ConfigUpdateService(ServerContext context) : base(context)
        {
            _configHash = null;

            Models.RegisterModelListener<ConfigUpdate>(HandleNewUpdate);
        }

        private void HandleNewUpdate(GSModel model)
        {
            ConfigUpdate update = model as ConfigUpdate;
            // We have a hash, and there is a mismatch between the hash (we cached the config previously)
            if (_configHash != null && _configHash != update.ConfigHash)
            {
                // The load callbacks only log the outcome.
                Logger.LogCommand(LogLevel.INFO, "Config hash is out of date - requesting new static model!");
                // Request the config again!
                Services.GetService<GameService>().LoadStaticModel(new CallbackContainer<int>(
                    (nothing) =>
                    {
                        Logger.LogCommand(LogLevel.INFO, "New static model loaded successfully");
                    },
                    (error) =>
                    {
                        Logger.LogCommand(LogLevel.ERROR, string.Format("Error loading new static model: {0}", error.ToString()));
                    }));
            }
            // The hash is recorded after the comparison, so the first update only stores it. For
            // example, A followed by A does nothing, while A followed by B triggers one reload,
            // whatever that reload's outcome.
            _configHash = update.ConfigHash;
        }
    }
}
