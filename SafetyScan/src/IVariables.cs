/*
 * Declares shared session state: user ids, login names, tokens, device UUID and the Allow rights,
 * all settable, plus read-only IsValvoToEHS and SelectedApp. LoadVariablesAfterSuccessfulLogin
 * takes a ScanUser and a session token after sign-in. The Allow rights are strings, not bools.
 */
using System.Threading.Tasks;
using SafetyScan.Models;
using Xamarin.Forms;

namespace SafetyScan
{
    public interface IVariables
    {
        string JobStat { get; set; }
        int Auth { get; set; }
        int ScanUserId { get; set; }
        int UserId { get; set; }
        int AccountID { get; set; }
        string UUID { get; set; }
        string UsersLogin { get; set; }
        string PassCode { get; set; }
        string UsersEmail { get; set; }
        string UsersFullName { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        string AllowEditAsset { get; set; }
        string AllowReplaceAsset { get; set; }
        string SessionToken { get; set; }
        bool IsValvoToEHS { get; }
        int SelectedApp { get; }

        bool IsTablet();
        bool IsEnglish();
        void LoadVariablesAfterSuccessfulLogin(ScanUser user, string sessionToken);
        void Logout();
        Task<StackLayout> GetScanHeaderAsync();
    }
}
