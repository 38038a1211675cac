/*
 * One blacksmith level: an XP requirement and a list of item set ids.
 */
using System.Collections.Generic;

public class BlacksmithLevelConfig
{
    public long RequiredXP { get; internal set; }
    public List<int> ItemSets { get; internal set; }
}
