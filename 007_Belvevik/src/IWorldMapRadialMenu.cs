/// <summary>
/// Marks the radial menus that belong to the world map (WorldMapRadialMenu and its subclasses).
/// </summary>
public interface IWorldMapRadialMenu
{
}
