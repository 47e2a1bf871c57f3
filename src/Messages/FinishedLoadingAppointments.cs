namespace BrideLor.Mobile.Messages
{
    /// <summary>
    /// Sent after appointments have been loaded
    /// </summary>
    class FinishedLoadingAppointments
    {
        /// <summary>
        /// Has no payload. It is internal, so only this assembly can send or receive it.
        /// </summary>
        public FinishedLoadingAppointments()
        {
        }
    }
}
