/// <summary>
/// Tells whether a kingdom of the given level is in attack range of the player
/// (DigitKingdomTile.AttackValidator picks the in-range marker sprite with it).
/// </summary>
public delegate bool AttackValidator(int level);
