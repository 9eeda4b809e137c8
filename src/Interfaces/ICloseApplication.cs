/*
 * Lets shared code ask the platform to close the running app.
 */
namespace GesDocumentXamarin.Interfaces
{
    public interface ICloseApplication
    {
        void Close();
    }
}
