// Stand-in for the phone that runs the app: it starts the app as the platform does, sends
// Appearing and Disappearing to pages as the renderers do, and reads and works the screen as a
// person would (read, tap, type, pick, scroll, draw).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using BrideLor.Mobile;
using BrideLor.Mobile.Helpers;
using FFImageLoading.Forms;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        public static readonly MainThread Main = new MainThread();
        private readonly ConditionalWeakTable<Element, object> _watched = new ConditionalWeakTable<Element, object>();

        static Phone()
        {
            var platform = new PlatformServices(Main);
            Device.PlatformServices = platform;
            Device.Info = new PlatformServices.Screen();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
        }

        public Application App { get; private set; }

        /// <summary>
        /// Points the app's settings at the given addresses and starts it; Rollbar and Mixpanel
        /// default to the API's address.
        /// </summary>
        public static Phone Start(string apiUrl, string rollbarUrl = null, string mixpanelUrl = null)
        {
            Settings.ApiBaseUrl = apiUrl;
            Settings.RollbarEndpoint = rollbarUrl ?? apiUrl;
            Mixpanel.MixpanelClient.Endpoint = mixpanelUrl ?? apiUrl;
            Plugin.Geolocator.CrossGeolocator.Current = Plugin.Geolocator.CrossGeolocator.Current.ForNewApp();
            var phone = new Phone();
            Main.Invoke(() =>
            {
                phone.App = new App();
                // Rollbar's reachability check pings its public server, which is not reached from
                // here; its items go to the address given above.
                Rollbar.RollbarInfrastructure.Instance.ConnectivityMonitor.Disable();
                phone.Watch();
                phone.Show(phone.App.MainPage);
                phone.App.SendStart();
            });
            return phone;
        }

        public Page CurrentPage => Main.Invoke(() => Visible(Top));

        /// <summary>
        /// The top modal page, or the main page when no modal is shown.
        /// </summary>
        private Page Top => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        public bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!Main.Invoke(condition))
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// The current page as text, one line for each visible element that shows something.
        /// </summary>
        public List<string> Screen()
        {
            return Main.Invoke(() =>
            {
                var page = CurrentPage;
                return new[] { $"== {page.GetType().Name} \"{page.Title}\"" }
                    .Concat(page.ToolbarItems.Select(t => $"{{{t.Text}}}"))
                    .Concat(Elements(page).Select(Describe).Where(t => t != null))
                    .ToList();
            });
        }

        public void Tap(string text)
        {
            Main.Invoke(() =>
            {
                var page = CurrentPage;
                var item = page.ToolbarItems.FirstOrDefault(t => t.Text == text);
                if (item != null)
                {
                    ((IMenuItemController)item).Activate();
                    return;
                }

                var element = Elements(page).FirstOrDefault(e => e is Button && Describe(e) == $"[{text}]") ?? Find<Element>(text);
                if (element is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return;
                }
                for (var view = element as View ?? element.Parent as View; view != null; view = view.Parent as View)
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                }
                throw new InvalidOperationException($"'{text}' cannot be tapped");
            });
        }

        /// <summary>
        /// Types into the entry with that placeholder, or the one under the label with that text.
        /// </summary>
        public void Type(string field, string text)
        {
            // Only Text is set, so the entry raises TextChanged. It does not raise Focused,
            // Unfocused or Completed, which a person tapping in and pressing return would cause.
            Main.Invoke(() => Find<InputView>(field).Text = text);
        }

        public void Toggle(string label)
        {
            Main.Invoke(() =>
            {
                var toggle = Find<Switch>(label);
                toggle.IsToggled = !toggle.IsToggled;
            });
        }

        public void Pick(string item)
        {
            Main.Invoke(() =>
            {
                var picker = Elements(CurrentPage).OfType<Picker>().First();
                picker.SelectedIndex = picker.Items.IndexOf(item);
            });
        }

        public void PickDate(DateTime date)
        {
            Main.Invoke(() => Elements(CurrentPage).OfType<DatePicker>().First().Date = date);
        }

        /// <summary>
        /// Scrolls the list to its last row, which then appears.
        /// </summary>
        public void ScrollToEnd()
        {
            Main.Invoke(() =>
            {
                var list = Elements(CurrentPage).OfType<ListView>().First();
                var items = (IList)list.ItemsSource;
                // Only the last item gets ItemAppearing, through a cell made here for it. A real
                // scroll raises it for each row that comes into view.
                list.SendCellAppearing(new ViewCell { BindingContext = items[items.Count - 1] });
            });
        }

        public void PullToRefresh()
        {
            Main.Invoke(() => Elements(CurrentPage).OfType<ListView>().First().BeginRefresh());
        }

        public void OpenMenu()
        {
            Main.Invoke(() => ((FlyoutPage)App.MainPage).IsPresented = true);
        }

        public void Back()
        {
            Main.Invoke(() => Top.SendBackButtonPressed());
        }

        public void Draw(params Point[][] strokes)
        {
            Main.Invoke(() => Elements(CurrentPage).OfType<SignaturePadView>().First().Strokes = strokes);
        }

        private static Page Visible(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    return Visible(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
                case NavigationPage navigation:
                    return Visible(navigation.CurrentPage);
                default:
                    return page;
            }
        }

        private static IEnumerable<Element> Elements(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            var children = element is ListView list
                ? list.TemplatedItems.Select(cell => (Element)(cell as ViewCell)?.View ?? cell)
                : ((IElementController)element).LogicalChildren;
            foreach (var descendant in children.ToList().SelectMany(Elements))
            {
                yield return descendant;
            }
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Button button:
                    return $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)");
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(text) ? null : text;
                case Entry entry:
                    return $"<{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}>";
                case Editor editor:
                    return $"<{editor.Text}>";
                case Switch toggle:
                    return toggle.IsToggled ? "(on)" : "(off)";
                case Picker picker:
                    return $"<{picker.Items.ElementAtOrDefault(picker.SelectedIndex)} v of {string.Join(", ", picker.Items)}>";
                case DatePicker datePicker:
                    return $"<{datePicker.Date.ToString(datePicker.Format)}>";
                case BoxView bar when bar.WidthRequest > 0:
                    return $"|{bar.BackgroundColor.ToHex()}|";
                case CachedImage icon:
                    return $"({Path.GetFileNameWithoutExtension(icon.Source?.ClassId)?.Split('.').Last()})";
                case Image image:
                    return $"(image {(image.Source as UriImageSource)?.Uri ?? (object)(image.Source as FileImageSource)?.File})";
                case Xamarin.Forms.Maps.Map map:
                    return "(map " + string.Join(", ", map.Pins.Select(p => $"{p.Label} at {p.Position.Latitude},{p.Position.Longitude}")) + ")";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The first visible element of that type whose own text is the text, or that comes after
        /// a label with that text.
        /// </summary>
        private T Find<T>(string text) where T : Element
        {
            var afterLabel = false;
            foreach (var element in Elements(CurrentPage))
            {
                var own = Describe(element);
                if (element is T found && (afterLabel || own == text || own == $"[{text}]" || own == $"({text})"
                    || (element as Entry)?.Placeholder == text))
                {
                    return found;
                }
                afterLabel |= element is Label && own?.StartsWith(text) == true;
            }
            throw new InvalidOperationException($"No '{text}' on {CurrentPage.GetType().Name}");
        }

        private void Watch()
        {
            App.PageAppearing += (sender, page) =>
            {
                if (!(page is NavigationPage || page is FlyoutPage))
                {
                    Console.WriteLine($"[phone] page shown: {page.GetType().Name} \"{page.Title}\"");
                }
            };
            App.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && App.MainPage != null)
                {
                    Hide(App.MainPage);
                }
            };
            App.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(App.MainPage);
                }
            };
            App.ModalPushed += (sender, e) =>
            {
                var stack = App.MainPage.Navigation.ModalStack;
                Hide(stack.Count > 1 ? stack[stack.Count - 2] : App.MainPage);
                Show(e.Modal);
            };
            App.ModalPopped += (sender, e) =>
            {
                Hide(e.Modal);
                Show(Top);
            };
        }

        private void WatchPage(Element element)
        {
            if (!(element is Page) || _watched.TryGetValue(element, out _))
            {
                return;
            }
            _watched.Add(element, null);

            if (element is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    Hide(stack[stack.Count - 2]);
                    Show(e.Page);
                };
                navigation.Popped += (sender, e) =>
                {
                    Hide(e.Page);
                    Show(navigation.CurrentPage);
                };
            }
            if (element is FlyoutPage flyout)
            {
                flyout.IsPresentedChanged += (sender, e) =>
                {
                    if (flyout.IsPresented)
                    {
                        Show(flyout.Flyout);
                    }
                    else
                    {
                        Hide(flyout.Flyout);
                    }
                };
            }
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>())
            {
                WatchPage(child);
            }
        }

        private void Show(Page page)
        {
            WatchPage(page);
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Show(flyout.Detail);
                if (flyout.IsPresented)
                {
                    Show(flyout.Flyout);
                }
            }
        }

        private void Hide(Page page)
        {
            if (page is FlyoutPage flyout)
            {
                Hide(flyout.Detail);
                Hide(flyout.Flyout);
            }
            page.SendDisappearing();
        }
    }
}
