/*
 * Code-behind for the job filters page; it only builds its XAML-defined layout.
 */
using BrideLor.Mobile.UI;


namespace BrideLor.Mobile.Features.JobSearch
{
    public partial class JobFiltersPage : BasePage
    {
        public JobFiltersPage()
        {
            InitializeComponent();
        }
    }
}
