/*
 * Action when adding a document: none, take a photo, or pick a photo.
 */
namespace LannoTix.Views.Xaml.Documents
{
    public enum NewDocumentAction
    {
        None,
        TakePhoto,
        PickPhoto,
    }
}
