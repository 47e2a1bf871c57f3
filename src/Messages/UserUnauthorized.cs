/*
 * Data-free signal type whose meaning rests on its type alone.
 */
namespace BrideLor.Mobile.Messages
{
    public class UserUnauthorized
    {
        public UserUnauthorized() { }
    }
}
