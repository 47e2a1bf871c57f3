/*
 * A job status: JobDetailsViewModel lists Title and sends Key.
 */
namespace BrideLor.Mobile.Domain
{
    public class JobStatus
    {
        public string Key { get; set; }
        public string Title { get; set; }
    }
}
