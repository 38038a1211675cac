/*
 * Static hub for crafting-screen tab changes: listeners subscribe through OnScreenTabChange, and
 * TriggerOnScreenTabChange calls them with the newly shown tab.
 */
namespace Belvevik.Kotr.Events
{
internal class CraftingScreenEvents {
    public static event TabChangeDelegate OnScreenTabChange {
        add { _onScreenTabChange += value; }
        remove { _onScreenTabChange -= value; }
    }
    
    public delegate void TabChangeDelegate(global::CraftingScreen.Tab tab);
 
    private static TabChangeDelegate _onScreenTabChange;
    
    public static void TriggerOnScreenTabChange(global::CraftingScreen.Tab tab)
    {
        if (_onScreenTabChange != null)
        {
            // Exceptions from a listener are swallowed so the caller keeps running; listeners
            // later in the invocation list do not run after one throws.
            try
            {
                _onScreenTabChange(tab);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
}
