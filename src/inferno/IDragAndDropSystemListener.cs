namespace inferno
{
    /// <summary>
    /// Marker of the listeners the DragAndDropManager tells of drags
    /// </summary>
    public interface IDragAndDropSystemListener
    {
    }
}
