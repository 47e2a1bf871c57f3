/*
 * Settings screen built from compiled XAML that shows the navigation bar and sets its title each
 * time it appears.
 */
namespace BrideLor.Mobile.Features.Settings
{
    using BrideLor.Mobile.UI;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set on every appearance, so a title changed elsewhere while the page was hidden is
            // overwritten.
            this.Title = "BrideLor (Settings)";
        }
    }
}
