using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace RenriRen.Shared.Controls
{
    public partial class DiaryListItem : Border
    {
        /// <summary>
        /// Bindable command slots the item's XAML can bind its action buttons to; each defaults to
        /// null, so an unbound action has no command to run.
        /// </summary>
        public static readonly BindableProperty OpenPdfCommandProperty = BindableProperty.Create(
            nameof(OpenPdfCommand),
            typeof(ICommand),
            typeof(DiaryListItem));

        public static readonly BindableProperty OpenVideoCommandProperty = BindableProperty.Create(
            nameof(OpenVideoCommand),
            typeof(ICommand),
            typeof(DiaryListItem));

        public static readonly BindableProperty GotoDiaryDetailedCommandProperty = BindableProperty.Create(
            nameof(GotoDiaryDetailedCommand),
            typeof(ICommand),
            typeof(DiaryListItem));

        public static readonly BindableProperty OpenGuidesForStudentsCommandProperty = BindableProperty.Create(
            nameof(OpenGuidesForStudentsCommand),
            typeof(ICommand),
            typeof(DiaryListItem));

        public static readonly BindableProperty GotoLiveCommandProperty = BindableProperty.Create(
            nameof(GotoLiveCommand),
            typeof(ICommand),
            typeof(DiaryListItem));
    }
}
