/*
 * Holds a pair of refresh and auth token strings, with no logic.
 */
namespace GesDocumentXamarin.Models
{
    public class CredentialsModel
    {
        public string refreshToken { get; set; }
        public string authToken { get; set; }

    }
}
