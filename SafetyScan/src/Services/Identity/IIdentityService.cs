using System.Threading.Tasks;

namespace SafetyScan.Services.Identity
{
    public interface IIdentityService
    {
        /// <summary>
        /// Refreshes the stored sign-in tokens and reloads the user; false on any failure.
        /// </summary>
        Task<bool> VerifyAccessToken();

        /// <summary>
        /// Checks the stored login and device with the web service and reloads the user; false on
        /// any failure.
        /// </summary>
        Task<bool> VerifyLogin();
    }
}
