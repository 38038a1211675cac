namespace NodeCanvas.Framework
{
    ///Used for subgraphs
    public interface IGraphAssignable
    {
        /// <summary>
        /// Subgraph assigned to this node.
        /// </summary>
        Graph nestedGraph { get; set; }
    }
}
