/*
 * Event types and callback signatures for photo item changes and for library loading and saving;
 * the event type enum starts at 1, so its members run from 1 to 4.
 */
namespace TorlaRo
{
    public enum PhotoItemEventType
    {
        PhotoItemAdded = 1,
        PhotoItemDeleted,
        PhotoItemChanged,
        PhotoItemAlreadyExists
    }

    public delegate void PropertyChangeEventHandler(PhotoItem sender, string propertyName, object newValue);

    public delegate void OnPhotoItemEventHandler(PhotoItem photoitem, PhotoItemEventType type);
    public delegate void LibraryXMLLoadedHandler();
    public delegate void OnLibraryXMLSavedEventHandler(bool saved);
}
