using BrideLor.Mobile.UI;

namespace BrideLor.Mobile.Features.Jobs
{
    public partial class JobsPage : BasePage
    {
        public JobsPage ()
        {
            this.InitializeComponent ();
        }
    }
}
