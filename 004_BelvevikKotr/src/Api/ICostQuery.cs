/*
 * Exposes the five resource costs of something as integer amounts.
 */
namespace Belvevik.Kotr.Api
{
    public interface ICostQuery
    {   
        int SilverCost { get; }
        int TimberCost { get; }
        int OreCost { get; }
        int StoneCost { get; }
        int FoodCost{ get; }
    }
}
