/*
 * The signed-in user's details, which auth/login returns inside UserToken; IUserRepo saves, reads
 * and deletes the stored copy.
 */
namespace BrideLor.Mobile.Domain
{
    public class UserProfile
    {
        public int TenantId { get; set; }
        public int UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Source { get; set; }
        public string ReferrerUrl { get; set; }
    }
}
