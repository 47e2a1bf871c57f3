/*
 * Groups a login outcome: a success flag, the user profile and an error message, all set by the
 * constructor and still publicly settable afterwards.
 */
using BrideLor.Mobile.Core.Networking;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Services {
    public class UserLoginResult {
        public UserLoginResult(bool isSuccessful, UserProfile userProfile, string errorMessage) {
            IsSuccessful = isSuccessful;
            UserProfile = userProfile;
            ErrorMessage = errorMessage;
        }

        public UserProfile UserProfile { get; set; }
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
    }
}
