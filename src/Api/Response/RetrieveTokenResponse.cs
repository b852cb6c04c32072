/*
 * Answers of the web API: the signed-in account with the app data it should have, and the latest
 * app version.
 */
namespace DalreTix.Api.Response
{
    public class RetrieveTokenResponse
    {
        public string UserEmail { get; set; }
        public string AppSha1 { get; set; }
        public bool NoSubscriptions { get; set; }
    }

    public class GetLastVersionResponse
    {
        public string Version { get; set; }
    }
}
