/// <summary>
/// Holds one resource's report values: whether it was targeted, the amount, and whether the outcome
/// counts as successful.
/// </summary>
public struct BattleReportResourceData {
    public bool targeted;
    public int amount;
    public bool successful;

    public BattleReportResourceData(bool targeted, int amount, bool successful) {
        this.targeted = targeted;
        this.amount = amount;
        this.successful = successful;
    }
}
