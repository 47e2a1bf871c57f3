namespace BrideLor.Mobile.Domain
{
    /// <summary>
    /// What auth/login answers: the bearer token and the signed-in user's profile.
    /// </summary>
    public class UserToken
    {
        public string Token { get; set; }
        public UserProfile Profile { get; set; }
    }
}
