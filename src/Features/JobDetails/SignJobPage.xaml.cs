/*
 * Connects the signature pad to the view model by handing it two delegates each time the binding
 * context changes. One delegate reports whether any stroke has been drawn. The other renders the
 * strokes as PNG bytes.
 */
using BrideLor.Mobile.UI;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLor.Mobile.Features.JobDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignJobPage : BasePage
    {
        public SignJobPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The binding context must be a SignJobViewModel. Because the delegates are reassigned
            // on every change, the current view model always reads this pad.
            var viewModel = (SignJobViewModel) BindingContext;
           
            viewModel.SignatureFromStream = async () =>
            {
                // An empty pad yields null instead of an image.
                if (SignatureView.Points.Any())
                {
                    using (var stream = await SignatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png))
                    {
                        return await ReadFully(stream);
                    }
                }
                return null;
            };
            viewModel.HasSignature = () => SignatureView.Points.Any();
        }

        async Task<byte[]> ReadFully(Stream input)
        {
            // The stream is copied in 16384-byte chunks until ReadAsync returns 0. For example, a
            // 40000-byte image takes reads of 16384, 16384 and 7232 bytes.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
