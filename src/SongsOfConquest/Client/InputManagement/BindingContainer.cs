namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// This class holds the data about a Binding as it relates from an UnityEngine.InputSystem context to one that
  /// is consumable by the game itself.
  /// </summary>
  public class BindingContainer
  {
    /// <summary>
    /// These are public mutable fields. Consumers read and set them directly.
    /// </summary>
    public ActionReference action;
    public string categoryName;
    public string subCategoryName;
    public string defaultBinding;
    public string currentOverride;
  }
}
