/*
 * Async login returns a UserLoginResult, alongside logout and a password change whose force flag
 * defaults to false.
 */
using System.Threading.Tasks;
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Services.Abstracts
{
    public interface ILoginService
    {
        Task<UserLoginResult> Login(string userName, string password);
        Task<bool> ChangePassword(bool force = false);
        Task<bool> Logout();
    }
}
