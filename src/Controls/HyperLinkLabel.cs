/*
 * Attaches a single tap recognizer when constructed; its command reads Text at tap time, so text
 * that is set or bound later is still searched, and a null Text or a text with no match does
 * nothing.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLor.Mobile.Controls
{
    /// <summary>
    /// A Label that opens the first link in its text when tapped.
    /// </summary>
    public class HyperLinkLabel : Label
    {
        private static readonly Regex LinkRegex = new Regex(@"https?://[^\s]+");

        public HyperLinkLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    var link = LinkRegex.Match(Text ?? string.Empty);
                    if (link.Success)
                    {
                        await Launcher.OpenAsync(new Uri(link.Value));
                    }
                })
            });
        }
    }
}
