/*
 * Builds the job details page's view tree in code and binds its labels, visibility flags and
 * buttons to property and command paths on the page's binding context, which is not set here.
 * InitializeComponent creates the map, an optional accent pad, and a scroll view shown only when
 * DataLoaded is true. Inside the scroll view sit two alternative headers (one over the map, one
 * plain), the customer action icons, job fields, repeated lists and action buttons. Static helpers
 * build the title bar, SVG icons, separators, captions, fields and buttons used throughout.
 */
using BrideLor.Mobile.Controls;
using BrideLor.Mobile.Domain;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace BrideLor.Mobile.Features.JobDetails
{
  [XamlFilePath("Features/JobDetails/JobDetailsPage.xaml")]
  public partial class JobDetailsPage : UI.BasePage {
    private static readonly Color AccentColor = Color.FromHex("#44B6AE");
    private static readonly Color LightSeparatorColor = Color.FromHex("#F2F2F2");

    /// <summary>
    /// Set during InitializeComponent and also registered under the name "Map", so it is null until
    /// that method has run.
    /// </summary>
    private Map Map;

    /// <summary>
    /// Reuses a name scope already attached to the page, or else creates one, so "Map" can be
    /// looked up by name.
    /// </summary>
    private void InitializeComponent()
    {
      var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
      NameScope.SetNameScope(this, nameScope);

      Map = new Map
      {
        MapType = MapType.Street,
        HasScrollEnabled = true,
        HeightRequest = 300,
        StyleId = "Map"
      };
      nameScope.RegisterName("Map", Map);

      var pageLayout = new StackLayout
      {
        BackgroundColor = Color.FromHex("#EDEDED"),
        Spacing = 0
      };

      var paddingTop = new BoxView { HeightRequest = 20, BackgroundColor = AccentColor };
      paddingTop.SetBinding(IsVisibleProperty, "HasPaddingTop");
      pageLayout.Children.Add(paddingTop);

      var scrollView = new ScrollView();
      scrollView.SetBinding(IsVisibleProperty, "DataLoaded");

      var contentLayout = new StackLayout { Spacing = 5 };

      // Header with the job map
      var mapLayout = new AbsoluteLayout { HeightRequest = 300 };
      mapLayout.SetBinding(IsVisibleProperty, "EnableJobMap");

      AbsoluteLayout.SetLayoutFlags(Map, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(Map, new Rectangle(0, 0.2, 1, 1));
      Map.SetBinding(Map.IsShowingUserProperty, "LocationPermission");
      mapLayout.Children.Add(Map);

      var mapShade = new BoxView { BackgroundColor = Color.Black, Opacity = 0.5 };
      AbsoluteLayout.SetLayoutFlags(mapShade, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(mapShade, new Rectangle(0, 0, 1, 0.22));
      mapLayout.Children.Add(mapShade);

      mapLayout.Children.Add(CreateTitleBar(new Rectangle(0, 0, 1, 0.21)));
      contentLayout.Children.Add(mapLayout);

      // Header without the job map
      var plainHeaderLayout = new AbsoluteLayout { HeightRequest = 70 };
      plainHeaderLayout.SetBinding(IsVisibleProperty, "DisableJobMap");

      var headerShade = new BoxView { BackgroundColor = AccentColor, Opacity = 0.5 };
      AbsoluteLayout.SetLayoutFlags(headerShade, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(headerShade, new Rectangle(0, 0, 1, 1));
      plainHeaderLayout.Children.Add(headerShade);

      plainHeaderLayout.Children.Add(CreateTitleBar(new Rectangle(0, 0, 1, 1)));
      contentLayout.Children.Add(plainHeaderLayout);

      // Customer actions
      var actionsGrid = new Grid
      {
        Padding = new Thickness(10, 10, 10, 0),
        Margin = new Thickness(0, -30, 0, 0)
      };
      AbsoluteLayout.SetLayoutFlags(actionsGrid, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(actionsGrid, new Rectangle(0, 1, 1, 0.1));
      actionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(44) });
      actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44) });
      actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44) });
      actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44) });
      actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44) });
      actionsGrid.Children.Add(CreateActionIcon("call.svg", "CallCustomerCommand"), 0, 0);
      actionsGrid.Children.Add(CreateActionIcon("sms.svg", "SmsCustomerCommand"), 1, 0);
      actionsGrid.Children.Add(CreateActionIcon("email.svg", "EmailCustomerCommand"), 2, 0);
      actionsGrid.Children.Add(CreateActionIcon("direction.svg", "DirectionCommand"), 4, 0);
      contentLayout.Children.Add(actionsGrid);

      // Job details
      var detailsLayout = new StackLayout
      {
        Padding = new Thickness(20),
        Margin = new Thickness(0, -20, 0, 0)
      };

      var locationLabel = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 10 };
      locationLabel.SetBinding(Label.TextProperty, "Location");
      detailsLayout.Children.Add(locationLabel);

      detailsLayout.Children.Add(CreateSeparator(LightSeparatorColor, new Thickness(24, 0, 24, 0)));

      var dateLabel = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 12 };
      dateLabel.SetBinding(Label.TextProperty, "DateTimeFormat");
      detailsLayout.Children.Add(dateLabel);

      detailsLayout.Children.Add(CreateSeparator(LightSeparatorColor, new Thickness(24, 0, 24, 0)));

      var titleLabel = new Label { HorizontalOptions = LayoutOptions.Center };
      titleLabel.SetBinding(Label.TextProperty, "PageTitle");
      detailsLayout.Children.Add(titleLabel);

      detailsLayout.Children.Add(CreateSeparator(Color.Silver, new Thickness(0)));

      var contactGrid = new Grid();
      contactGrid.SetBinding(IsVisibleProperty, "HasContact");
      contactGrid.ColumnDefinitions.Add(new ColumnDefinition());
      contactGrid.ColumnDefinitions.Add(new ColumnDefinition());
      contactGrid.Children.Add(CreateField("CUSTOMER", "CustomerName"), 0, 0);
      contactGrid.Children.Add(CreateField("CONTACT", "Contact"), 1, 0);
      detailsLayout.Children.Add(contactGrid);

      var customerOnlyLayout = CreateField("CUSTOMER", "CustomerName");
      customerOnlyLayout.SetBinding(IsVisibleProperty, "HasNoContact");
      detailsLayout.Children.Add(customerOnlyLayout);

      detailsLayout.Children.Add(CreateSeparator(LightSeparatorColor, new Thickness(0)));

      var jobGrid = new Grid();
      jobGrid.ColumnDefinitions.Add(new ColumnDefinition());
      jobGrid.ColumnDefinitions.Add(new ColumnDefinition());
      jobGrid.Children.Add(CreateField("JOB #", "JobNumber"), 0, 0);

      var statusLayout = CreateField("STATUS", "Status");
      var changeStatusButton = CreateButton(Color.Navy);
      changeStatusButton.Text = "Change Status";
      changeStatusButton.SetBinding(IsVisibleProperty, "HasCustomStatuses");
      changeStatusButton.SetBinding(Button.CommandProperty, "ChangeStatus");
      statusLayout.Children.Add(changeStatusButton);
      jobGrid.Children.Add(statusLayout, 1, 0);
      detailsLayout.Children.Add(jobGrid);

      detailsLayout.Children.Add(CreateSeparator(Color.Silver, new Thickness(0)));

      detailsLayout.Children.Add(CreateCaption("ASSIGNED TO", 12));

      var workersLabel = new Label { LineBreakMode = LineBreakMode.WordWrap, FontSize = 12 };
      workersLabel.SetBinding(Label.TextProperty, "Workers");
      detailsLayout.Children.Add(workersLabel);

      var descriptionSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      descriptionSeparator.SetBinding(IsVisibleProperty, "HasDescription");
      detailsLayout.Children.Add(descriptionSeparator);

      var descriptionCaption = CreateCaption("DESCRIPTION", 12);
      descriptionCaption.SetBinding(IsVisibleProperty, "HasDescription");
      detailsLayout.Children.Add(descriptionCaption);

      var descriptionLabel = new HyperLinkLabel { FontSize = 12 };
      descriptionLabel.SetBinding(IsVisibleProperty, "HasDescription");
      descriptionLabel.SetBinding(Label.TextProperty, "Description");
      detailsLayout.Children.Add(descriptionLabel);

      var serviceItemsSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      serviceItemsSeparator.SetBinding(IsVisibleProperty, "HasServiceItems");
      detailsLayout.Children.Add(serviceItemsSeparator);

      var serviceItemsCaption = CreateCaption("SERVICE ITEMS", 14);
      serviceItemsCaption.SetBinding(IsVisibleProperty, "HasServiceItems");
      detailsLayout.Children.Add(serviceItemsCaption);

      var serviceItems = new RepeaterView<ServiceItemModel>();
      serviceItems.SetBinding(RepeaterView<ServiceItemModel>.ItemsSourceProperty, "ServiceItems");
      serviceItems.SetValue(RepeaterView<ServiceItemModel>.ItemTemplateProperty, CreateLineItemTemplate());
      detailsLayout.Children.Add(serviceItems);

      var customFieldsSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      customFieldsSeparator.SetBinding(IsVisibleProperty, "HasCustomFields");
      detailsLayout.Children.Add(customFieldsSeparator);

      var customFields = new RepeaterView<CustomFieldModel>();
      customFields.SetBinding(RepeaterView<CustomFieldModel>.ItemsSourceProperty, "CustomFields");
      customFields.SetValue(RepeaterView<CustomFieldModel>.ItemTemplateProperty, CreateCustomFieldTemplate());
      detailsLayout.Children.Add(customFields);

      var notesSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      notesSeparator.SetBinding(IsVisibleProperty, "HasNotes");
      detailsLayout.Children.Add(notesSeparator);

      var notesCaption = CreateCaption("NOTES", 14);
      notesCaption.SetBinding(IsVisibleProperty, "HasNotes");
      detailsLayout.Children.Add(notesCaption);

      var notes = new RepeaterView<NoteModel>();
      notes.SetBinding(RepeaterView<NoteModel>.ItemsSourceProperty, "Notes");
      notes.SetValue(RepeaterView<NoteModel>.ItemTemplateProperty, CreateNoteTemplate());
      detailsLayout.Children.Add(notes);

      var checklistSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      checklistSeparator.SetBinding(IsVisibleProperty, "HasChecklist");
      detailsLayout.Children.Add(checklistSeparator);

      var checklistCaption = CreateCaption("Checklist", 14);
      checklistCaption.SetBinding(IsVisibleProperty, "HasChecklist");
      detailsLayout.Children.Add(checklistCaption);

      var checklist = new RepeaterView<ChecklistItem>();
      checklist.SetBinding(RepeaterView<ChecklistItem>.ItemsSourceProperty, "Checklist");
      checklist.SetValue(RepeaterView<ChecklistItem>.ItemTemplateProperty, CreateTextItemTemplate());
      detailsLayout.Children.Add(checklist);

      var signatureSeparator = CreateSeparator(Color.Silver, new Thickness(0));
      signatureSeparator.SetBinding(IsVisibleProperty, "HasSignature");
      detailsLayout.Children.Add(signatureSeparator);

      var signatureCaption = CreateCaption("Signature", 14);
      signatureCaption.SetBinding(IsVisibleProperty, "HasSignature");
      detailsLayout.Children.Add(signatureCaption);

      var signatureImage = new Image
      {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Start
      };
      signatureImage.SetBinding(IsVisibleProperty, "HasSignature");
      signatureImage.SetBinding(Image.SourceProperty, "SignatureImageSource");
      detailsLayout.Children.Add(signatureImage);

      var signatureDateLabel = new Label
      {
        FontSize = 14,
        TextColor = Color.Gray,
        HorizontalOptions = LayoutOptions.Start,
        VerticalTextAlignment = TextAlignment.Center
      };
      signatureDateLabel.SetBinding(IsVisibleProperty, "HasSignature");
      signatureDateLabel.SetBinding(Label.TextProperty, "SignatureDate");
      detailsLayout.Children.Add(signatureDateLabel);

      detailsLayout.Children.Add(CreateSeparator(Color.Silver, new Thickness(0)));

      var actionsCaption = CreateCaption("ACTIONS", 14);
      actionsCaption.HorizontalOptions = LayoutOptions.Center;
      actionsCaption.HorizontalTextAlignment = TextAlignment.Center;
      detailsLayout.Children.Add(actionsCaption);

      var startFinishButton = CreateButton(Color.Teal);
      startFinishButton.SetBinding(IsEnabledProperty, "CanDoAction");
      startFinishButton.SetBinding(Button.TextProperty, "ActionText");
      startFinishButton.SetBinding(IsVisibleProperty, "CanStartOrFinish");
      startFinishButton.SetBinding(Button.CommandProperty, "StartFinishJob");
      detailsLayout.Children.Add(startFinishButton);

      var addNoteButton = CreateButton(Color.Navy);
      addNoteButton.Text = "New Note / Photo";
      addNoteButton.SetBinding(IsEnabledProperty, "CanDoAction");
      addNoteButton.SetBinding(Button.CommandProperty, "AddNote");
      detailsLayout.Children.Add(addNoteButton);

      var signButton = CreateButton(Color.Navy);
      signButton.Text = "Sign";
      signButton.SetBinding(IsEnabledProperty, "CanDoAction");
      signButton.SetBinding(IsVisibleProperty, "ViewSignButton");
      signButton.SetBinding(Button.CommandProperty, "SignJob");
      detailsLayout.Children.Add(signButton);

      var offlineLabel = new Label
      {
        FontSize = 14,
        TextColor = Color.Maroon,
        HorizontalOptions = LayoutOptions.Center,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalTextAlignment = TextAlignment.Center,
        Text = "App Offline"
      };
      offlineLabel.SetBinding(IsVisibleProperty, "IsOffline");
      detailsLayout.Children.Add(offlineLabel);

      contentLayout.Children.Add(detailsLayout);
      scrollView.Content = contentLayout;
      pageLayout.Children.Add(scrollView);

      Content = pageLayout;
    }

    /// <summary>
    /// Each header calls this separately because a view can have only one parent, and the caller's
    /// proportional bounds place it, e.g. the top 21% of the map header.
    /// </summary>
    private static Grid CreateTitleBar(Rectangle bounds)
    {
      var titleGrid = new Grid { Padding = new Thickness(0, 15, 0, 0) };
      AbsoluteLayout.SetLayoutFlags(titleGrid, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(titleGrid, bounds);
      titleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
      titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
      titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

      var backIcon = CreateSvgImage("navigate-back.svg");
      backIcon.WidthRequest = 10;
      backIcon.Margin = new Thickness(6, 0, 0, 0);

      var backButton = new ContentView
      {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Start,
        HeightRequest = 44,
        WidthRequest = 44,
        Content = backIcon
      };
      var backTap = new TapGestureRecognizer();
      // Binds to the page's inherited binding context, so NavigateBack must be a command there.
      backTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateBack");
      backButton.GestureRecognizers.Add(backTap);
      titleGrid.Children.Add(backButton, 0, 0);

      var titleLabel = new Label
      {
        LineBreakMode = LineBreakMode.TailTruncation,
        TextColor = Color.White,
        HorizontalOptions = LayoutOptions.Center,
        HorizontalTextAlignment = TextAlignment.Center,
        HeightRequest = 60,
        VerticalTextAlignment = TextAlignment.Center,
        FontSize = 16
      };
      titleLabel.SetBinding(Label.TextProperty, "PageTitle");
      titleGrid.Children.Add(titleLabel, 1, 0);

      return titleGrid;
    }

    private static SvgCachedImage CreateSvgImage(string resourceName)
    {
      var image = new SvgCachedImage();
      image.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://BrideLor.Mobile.Resources.Images." + resourceName));
      return image;
    }

    private static SvgCachedImage CreateActionIcon(string resourceName, string commandPath)
    {
      var icon = CreateSvgImage(resourceName);
      icon.WidthRequest = 16;
      icon.HeightRequest = 24;
      var tap = new TapGestureRecognizer();
      // commandPath is a binding path, so a tap does nothing unless the context exposes that
      // command.
      tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
      icon.GestureRecognizers.Add(tap);
      return icon;
    }

    private static BoxView CreateSeparator(Color color, Thickness margin)
    {
      return new BoxView
      {
        HeightRequest = 1,
        BackgroundColor = color,
        Margin = margin
      };
    }

    private static Label CreateCaption(string text, double fontSize)
    {
      return new Label
      {
        FontSize = fontSize,
        TextColor = Color.Gray,
        HorizontalOptions = LayoutOptions.Start,
        VerticalTextAlignment = TextAlignment.Center,
        Text = text
      };
    }

    /// <summary>
    /// Returns a new caption and value pair on every call, which is why CustomerName gets two
    /// separate instances in the contact grid and the customer-only layout.
    /// </summary>
    private static StackLayout CreateField(string caption, string valuePath)
    {
      var fieldLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.Fill
      };
      fieldLayout.Children.Add(CreateCaption(caption, 12));

      var valueLabel = new Label { HorizontalOptions = LayoutOptions.Start };
      valueLabel.SetBinding(Label.TextProperty, valuePath);
      fieldLayout.Children.Add(valueLabel);

      return fieldLayout;
    }

    private static Button CreateButton(Color backgroundColor)
    {
      return new Button
      {
        TextColor = Color.White,
        BackgroundColor = backgroundColor,
        BorderColor = Color.Black,
        BorderWidth = 1
      };
    }
  }
}
