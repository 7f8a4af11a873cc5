namespace SafetyScan.Models
{
    /// <summary>
    /// A user as the login calls return it. UserId carries the login status text when the login
    /// did not succeed.
    /// </summary>
    public class ScanUser
    {
        public string UserId { get; set; }
        public string AccountId { get; set; }
        public string ScanUserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UUID { get; set; }
        public string TabletUUID { get; set; }
        public string AllowEdit { get; set; }
        public string AllowReplace { get; set; }
        public string SessionToken { get; set; }
    }
}
