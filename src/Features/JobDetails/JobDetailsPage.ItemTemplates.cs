/*
 * Builds the Xamarin.Forms item templates for the job details page: one for a line item (title,
 * amount and an optional description row) and one for a custom field (caption above value). Each
 * factory lambda runs per item, building a fresh view tree whose labels bind by property name to
 * that item's binding context. Both end with a separator from the page's shared CreateSeparator
 * and LightSeparatorColor.
 */
namespace BrideLor.Mobile.Features.JobDetails
{
    using BrideLor.Mobile.UI;

    using Xamarin.Forms;

    public partial class JobDetailsPage : BasePage
    {
        private static DataTemplate CreateLineItemTemplate()
        {
            // Bindings are string paths, so renaming an item property leaves the label empty
            // instead of failing to compile.
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Orientation = StackOrientation.Vertical };

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };

                var title = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Title and amount share one row: the title word-wraps from the start while the
                // amount never wraps and stays at the end.
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title);

                var amount = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                amount.SetBinding(Label.TextProperty, "Amount");
                header.Children.Add(amount);

                container.Children.Add(header);

                var descriptionGrid = new Grid();
                // The whole row, caption included, hides when HasDescription is false, so items
                // without a description show no bare "Description:" caption.
                descriptionGrid.SetBinding(VisualElement.IsVisibleProperty, "HasDescription");
                // The auto column fits the caption and the star column gives the remaining width
                // to the wrapping description.
                descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var descriptionCaption = new Label
                {
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = "Description:",
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(descriptionCaption, 0);
                descriptionGrid.Children.Add(descriptionCaption);

                var description = new Label
                {
                    TextColor = Color.Gray,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                description.SetBinding(Label.TextProperty, "Description");
                Grid.SetColumn(description, 1);
                descriptionGrid.Children.Add(description);

                container.Children.Add(descriptionGrid);

                // Added last, so it sits below the description row whether or not that row is
                // visible.
                container.Children.Add(CreateSeparator(LightSeparatorColor, new Thickness(0)));

                return container;
            });
        }

        private static DataTemplate CreateCustomFieldTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout();

                var label = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Small gray caption text matches the line item's description style, keeping the
                // two lists consistent.
                label.SetBinding(Label.TextProperty, "Label");
                container.Children.Add(label);

                var value = new Label
                {
                    HorizontalOptions = LayoutOptions.Start
                };
                value.SetBinding(Label.TextProperty, "Value");
                container.Children.Add(value);

                container.Children.Add(CreateSeparator(LightSeparatorColor, new Thickness(0)));

                return container;
            });
        }
    }
}
