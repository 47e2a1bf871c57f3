/*
 * Holds login details; the parameterless constructor marks a credential invalid, the
 * three-argument one marks it valid, and Valid stays settable.
 */
namespace BrideLor.Mobile.Core.Security
{
    public class Credential
    {
        public Credential()
        {
            Valid = false;
        }

        public Credential(string email, string password, string token)
        {
            Valid = true;
            Email = email;
            Password = password;
            Token = token;
        }

        public string Email { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public bool Valid { get; set; }
    }
}
