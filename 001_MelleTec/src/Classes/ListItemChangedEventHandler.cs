namespace MelleTec.Classes
{
    /// <summary>Raised when an item of the project's series list changes.</summary>
    public delegate void ListItemChangedEventHandler();
}
