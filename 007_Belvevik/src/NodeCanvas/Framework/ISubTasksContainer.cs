namespace NodeCanvas.Framework
{

    ///Implement on a derived Task class that contains subtasks
    public interface ISubTasksContainer
    {
        /// <summary>
        /// Returns the subtasks this task contains.
        /// </summary>
        Task[] GetTasks();
    }
}
