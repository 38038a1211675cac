/// <summary>
/// Empty implementation of IKotrCache with only a parameterless constructor.
/// </summary>
public class FakeCache : IKotrCache
{
    public FakeCache()
    {
    }
}
