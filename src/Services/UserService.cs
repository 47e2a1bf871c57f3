/*
 * Provides the signed-in user's data: the profile from the user repository and the credential from
 * Settings. The credential is an empty Credential when none is stored.
 */
using System.Threading.Tasks;
using BrideLor.Mobile.Core.Security;
using BrideLor.Mobile.Database.Repos.Abstracts;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Helpers;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Services
{
    public class UserService : IUserService
    {
        private readonly IUserRepo _userRepo;

        public UserService(IUserRepo userRepo)
        {
            _userRepo = userRepo;
        }

        public Task<UserProfile> GetCurrentUser()
        {
            return _userRepo.GetCurrentUserProfile();
        }

        public Credential GetUserCredentials()
        {
            return Settings.Credential;
        }
    }
}
