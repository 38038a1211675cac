namespace NodeCanvas.Framework
{
    ///Implement on a Task class if you want to use it's Update method.
    public interface IUpdatable
    {
        /// <summary>
        /// Update on a task that implements this interface is used.
        /// </summary>
        void Update();
    }
}
