/// <summary>
/// The request cache that KotrContext holds: KotrCache keeps it on disk, FakeCache when caching is
/// disabled.
/// </summary>
public interface IKotrCache
{
}
