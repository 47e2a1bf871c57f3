/*
 * Keeps a single stored user profile: saving clears the table before adding the new row, so
 * reading the current profile expects at most one row.
 */
using BrideLor.Mobile.Database.Repos.Abstracts;
using BrideLor.Mobile.Domain;
using System.Linq;
using System.Threading.Tasks;

namespace BrideLor.Mobile.Database.Repos
{
    public class UserRepo : IUserRepo
    {
        private readonly IDbSet<UserProfile> _userProfileDbSet;

        public UserRepo(IDbSet<UserProfile> userProfileDbSet)
        {
            _userProfileDbSet = userProfileDbSet;
        }

        public async Task<int> SaveUserProfile(UserProfile userProfile)
        {
            await _userProfileDbSet.DeleteAll().ConfigureAwait(false);
            return await _userProfileDbSet.Add(userProfile).ConfigureAwait(false);
        }

        public async Task<UserProfile> GetCurrentUserProfile()
        {
            // SingleOrDefault returns null for an empty table and throws if more than one row
            // exists.
            return (await _userProfileDbSet.GetAllAsync().ConfigureAwait(false)).SingleOrDefault();
        }

        public async Task DeleteUserProfile()
        {
            await _userProfileDbSet.DeleteAll().ConfigureAwait(false);
        }
    }
}
