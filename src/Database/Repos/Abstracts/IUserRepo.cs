/*
 * Local storage for the signed-in user's profile; App calls DeleteUserProfile when the session
 * ends.
 */
using System.Threading.Tasks;
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Database.Repos.Abstracts
{
    public interface IUserRepo
    {
        Task<int> SaveUserProfile(UserProfile userProfile);
        Task<UserProfile> GetCurrentUserProfile();
        Task DeleteUserProfile();
    }
}
