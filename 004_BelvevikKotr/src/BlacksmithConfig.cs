/*
 * Holds per-level blacksmith settings; only code in the same assembly can assign the list.
 */
using System.Collections.Generic;

public class BlacksmithConfig
{
    public List<BlacksmithLevelConfig> Levels { get; internal set; }
}
