namespace NodeCanvas.Framework
{

    ///Implement on a class to be task assignable individually
    public interface ITaskAssignable
    {
        /// <summary>
        /// Task assigned to this object.
        /// </summary>
        Task task { get; set; }
    }
}
