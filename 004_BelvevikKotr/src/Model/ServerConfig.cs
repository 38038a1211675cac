using Belvevik.Kotr.Model.Items;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Process-wide access to the loaded static configuration. GameService sets both models when
    /// the static and the crafting model have loaded; they are null before that.
    /// </summary>
    public static class ServerConfig
    {
        public static StaticModel StaticModel { get; internal set; }

        public static CraftingModel Crafting { get; internal set; }
    }
}
