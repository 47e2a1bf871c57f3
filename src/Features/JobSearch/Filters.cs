/*
 * Holds a search term and a status as two settable strings.
 */
namespace BrideLor.Mobile.Features.JobSearch
{
    public class Filters
    {
        public string SearchTerm { get; set; }
        public string Status { get; set; }
    }
}
