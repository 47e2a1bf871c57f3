/*
 * Builds the page from its XAML; BasePage handles appearing and disappearing.
 */
using BrideLor.Mobile.UI;

namespace BrideLor.Mobile.Features.JobSearch
{
    public partial class JobSearchPage : BasePage
    {
        public JobSearchPage()
        {
            InitializeComponent();
        }
    }
}
