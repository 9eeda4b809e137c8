/*
 * Platform check that the app calls through IsJailBreaked; a true answer closes the app at start.
 */
namespace GesDocumentXamarin.Interfaces
{
    public interface IHardwareSecurity
    {
        bool IsJailBreaked();
    }
}
