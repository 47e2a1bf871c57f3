/*
 * Builds, in code, the row templates the job details page uses for notes, their attachments and
 * plain text items. Each factory returns a DataTemplate whose lambda runs for each item shown, so
 * every row gets its own controls, bound by property name to that item. The note template nests
 * the attachment template through a horizontal repeater. Bindings are strings, so renaming an item
 * property leaves the control empty without a build error.
 */
using BrideLor.Mobile.Controls;
using BrideLor.Mobile.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLor.Mobile.Features.JobDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDetailsPage : BasePage
    {
        private static DataTemplate CreateNoteTemplate()
        {
            // Controls are created inside the lambda, never outside it, so rows don't share one
            // view instance.
            return new DataTemplate(() =>
            {
                var descriptionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = 12
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");

                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = 12
                };
                // The date sits under the description and is pushed to the end edge by
                // EndAndExpand.
                dateLabel.SetBinding(Label.TextProperty, "DateFormat");

                var textLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { descriptionLabel, dateLabel }
                };

                // The repeater is wrapped in a horizontal ScrollView below, so a note with many
                // 100-wide thumbnails scrolls instead of widening the row.
                var attachments = new RepeaterView<Attachment>
                {
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal
                };
                // The property name "Attachements" must match the note type's spelling exactly.
                attachments.SetBinding(RepeaterView<Attachment>.ItemsSourceProperty, "Attachements");
                // SetValue, not SetBinding: the item template is a fixed value, and each note row
                // gets a newly built one.
                attachments.SetValue(RepeaterView<Attachment>.ItemTemplateProperty, CreateAttachmentTemplate());

                var attachmentsScroll = new ScrollView
                {
                    Orientation = ScrollOrientation.Horizontal,
                    Content = attachments
                };

                var separator = CreateSeparator(LightSeparatorColor, new Thickness(0));

                return new StackLayout
                {
                    Children = { textLayout, attachmentsScroll, separator }
                };
            });
        }

        private static DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var thumbnail = new Image
                {
                    HeightRequest = 100,
                    WidthRequest = 100
                };
                // Each attachment item supplies its own image source and command.
                thumbnail.SetBinding(Image.SourceProperty, "ThumbnailImageSource");
                var thumbnailTap = new TapGestureRecognizer();
                // The thumbnail and the file name both bind to FileTapCommand, so tapping either
                // runs the same command.
                thumbnailTap.SetBinding(TapGestureRecognizer.CommandProperty, "FileTapCommand");
                thumbnail.GestureRecognizers.Add(thumbnailTap);

                // The width of 100 matches the thumbnail, keeping each name under its own image.
                var fileNameLabel = new Label
                {
                    WidthRequest = 100
                };
                fileNameLabel.SetBinding(Label.TextProperty, "FileName");
                var fileNameTap = new TapGestureRecognizer();
                fileNameTap.SetBinding(TapGestureRecognizer.CommandProperty, "FileTapCommand");
                fileNameLabel.GestureRecognizers.Add(fileNameTap);

                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { thumbnail, fileNameLabel }
                };
            });
        }

        /// <summary>
        /// Builds a single wrapping label per item with a separator beneath it.
        /// </summary>
        private static DataTemplate CreateTextItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var textLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                textLabel.SetBinding(Label.TextProperty, "Text");

                var textLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { textLabel }
                };

                var separator = CreateSeparator(LightSeparatorColor, new Thickness(0));

                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { textLayout, separator }
                };
            });
        }
    }
}
