/*
 * Node result states; Failure is value 0, so it is the default.
 */
namespace NodeCanvas
{
    public enum Status
    {
        Failure,
        Success,
        Running,
        Resting,
        Error
    }
}
