/*
 * Declares async login, logout and password-change calls; login yields a UserToken, the others a
 * bool.
 */
using System.Threading.Tasks;
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Proxies.Abstratcs
{
    public interface ILoginProxy
    {
       Task<UserToken> Login(string userName, string password);
       Task<bool> Logout();
       Task<bool> ChangePassword(string password);
    }
}
