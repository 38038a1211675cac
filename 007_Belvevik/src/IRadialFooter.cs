/// <summary>
/// The footer panel a radial menu may show under itself (RadialMenu.GetFooter; null when the
/// menu has none). IRemoteKingdomRadialFooter describes the footer of another player's kingdom.
/// </summary>
public interface IRadialFooter
{
}
