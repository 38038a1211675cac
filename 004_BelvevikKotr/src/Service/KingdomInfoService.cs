/*
 * InfoService bound to the kingdom info endpoint. Its model listener passes each received
 * InfoContainer of KingdomInfo to AddItems for caching and for the pending callbacks.
 */
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Service
{
    using Model;
    using Model.Info;

    public class KingdomInfoService : InfoService<KingdomInfo>
    {
        public KingdomInfoService(ServerContext context) : base(context, GameServerEndpoints.INFO_KINGDOM)
        {
            Models.RegisterModelListener<InfoContainer<KingdomInfo>>(HandleKingdomInfos);
        }

        private void HandleKingdomInfos(GSModel model)
        {
            var data = model as InfoContainer<KingdomInfo>;
            AddItems(data.Data);
        }
    }
}
