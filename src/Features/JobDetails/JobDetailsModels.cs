/*
 * Display forms that JobDetailsViewModel builds from a loaded job: amounts as N2 text, note dates
 * as text, and each note file as a thumbnail plus a command that opens it.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.JobDetails
{
    public class ServiceItemModel
    {
        public string Title { get; set; }
        public string Amount { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Lets a template hide the description when it is empty or only whitespace.
        /// </summary>
        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);
    }

    public class CustomFieldModel
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }

    public class NoteModel
    {
        public string Description { get; set; }
        public string DateFormat { get; set; }
        public List<Attachment> Attachements { get; set; }
    }

    public class Attachment
    {
        public ImageSource ThumbnailImageSource { get; set; }
        public string FileName { get; set; }
        public ICommand FileTapCommand { get; set; }
    }

    public class ChecklistItem
    {
        public string Text { get; set; }
    }
}
