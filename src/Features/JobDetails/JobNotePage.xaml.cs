/*
 * Code-behind for a XAML-compiled page built on BasePage; its constructor only loads the markup.
 */
using BrideLor.Mobile.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLor.Mobile.Features.JobDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobNotePage : BasePage
    {
        public JobNotePage()
        {
            // Builds the controls from the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
