/*
 * Declares the chest service contract: buying a chest by id and loading chest definitions, with
 * each result delivered through a CallbackContainer typed to its payload.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Api
{
    public delegate void ChestDefinitionStatus(bool chestDefinitionsLoaded);

    public interface IChestService 
    {
        bool HasLoadedLiveChests { get; }
        void BuyChest(int chestId, CallbackContainer<ChestOrder> callbacks);
        /// <summary>
        /// User chest definitions come back keyed by integer id, while live definitions come back
        /// as a plain list.
        /// </summary>
        void LoadUserChestDefinitions(CallbackContainer<Dictionary<int, ChestDefinition>> callbacks);
        ChestDefinition GetChestDefinition(int chest);
        void LoadLiveChestDefinitions(CallbackContainer<List<ChestDefinition>> callbacks);
        List<ChestDefinition> GetLiveChestDefinitions();
    }
}
