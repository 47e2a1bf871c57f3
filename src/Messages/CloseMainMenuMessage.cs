/*
 * Empty signal type that carries no data; only its type has meaning.
 */
namespace BrideLor.Mobile.Messages
{
	public class CloseMainMenuMessage
	{
		public CloseMainMenuMessage() { }
	}
}
