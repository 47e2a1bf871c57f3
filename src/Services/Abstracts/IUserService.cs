using System.Threading.Tasks;
using BrideLor.Mobile.Core.Security;
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Services.Abstracts
{
    public interface IUserService
    {
        Task<UserProfile> GetCurrentUser();
        /// <summary>
        /// Synchronous, unlike GetCurrentUser; returns a Credential from
        /// BrideLor.Mobile.Core.Security.
        /// </summary>
        Credential GetUserCredentials();
    }
}
