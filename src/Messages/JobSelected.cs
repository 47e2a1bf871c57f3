namespace BrideLor.Mobile.Messaging
{
    /// <summary>
    /// Has no payload; its arrival alone says that a job was chosen from a list.
    /// </summary>
    public class JobSelected
    {
    }
}
