// Stand-in for the maker's Sri.Xamarin library: the crash-reporting logger (no crash service; it keeps the user).
namespace Sri.Xamarin.Logging
{
    public interface ISentryLogger
    {
        void AddUserInfo(string userId, string email, string username);
        void RemoveUserInfo();
    }

    public class SentryLogger : ISentryLogger
    {
        /// <summary>
        /// The user given to AddUserInfo, null after RemoveUserInfo.
        /// </summary>
        public (string UserId, string Email, string Username)? User { get; private set; }

        public void AddUserInfo(string userId, string email, string username) => User = (userId, email, username);

        public void RemoveUserInfo() => User = null;
    }
}
