using BrideLor.Mobile.UI;

namespace BrideLor.Mobile.Features.Login
{
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
