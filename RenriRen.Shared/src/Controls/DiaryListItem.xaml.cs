/*
 * Builds a tappable list-entry control on a MAUI Border that lets a parent page supply five
 * commands through bindings. Each tap handler passes the gesture's parameter to one of these
 * commands and does nothing when that command has not been set.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace RenriRen.Shared.Controls;

public partial class DiaryListItem : Border
{
    /// <summary>
    /// No default value is given, so each command property starts as null until a binding or setter
    /// supplies one; the handlers below rely on that null check.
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

    /// <summary>
    /// Reads and writes go through the bindable property store, so a value set by a binding and a
    /// value set directly share one slot.
    /// </summary>
    public ICommand OpenPdfCommand
    {
        get { return (ICommand)this.GetValue(OpenPdfCommandProperty); }
        set { this.SetValue(OpenPdfCommandProperty, value); }
    }

    public ICommand OpenVideoCommand
    {
        get { return (ICommand)this.GetValue(OpenVideoCommandProperty); }
        set { this.SetValue(OpenVideoCommandProperty, value); }
    }

    public ICommand GotoDiaryDetailedCommand
    {
        get { return (ICommand)this.GetValue(GotoDiaryDetailedCommandProperty); }
        set { this.SetValue(GotoDiaryDetailedCommandProperty, value); }
    }

    public ICommand OpenGuidesForStudentsCommand
    {
        get { return (ICommand)this.GetValue(OpenGuidesForStudentsCommandProperty); }
        set { this.SetValue(OpenGuidesForStudentsCommandProperty, value); }
    }

    public ICommand GotoLiveCommand
    {
        get { return (ICommand)this.GetValue(GotoLiveCommandProperty); }
        set { this.SetValue(GotoLiveCommandProperty, value); }
    }

    /// <summary>
    /// Builds the visual content declared in the paired markup.
    /// </summary>
    public DiaryListItem()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Forwards to OpenGuidesForStudentsCommand, not a command named after this handler. The
    /// gesture's parameter passes through as is, so a tap with no parameter executes the command
    /// with null.
    /// </summary>
    private void OpenInstruction_Tapped(object sender, TappedEventArgs e)
    {
        if (OpenGuidesForStudentsCommand is not null)
            OpenGuidesForStudentsCommand.Execute(e.Parameter);
    }

    private void OpenPdf_Tapped(object sender, TappedEventArgs e)
    {
        if (OpenPdfCommand is not null)
            OpenPdfCommand.Execute(e.Parameter);
    }

    private void OpenVideo_Tapped(object sender, TappedEventArgs e)
    {
        if (OpenVideoCommand is not null)
            OpenVideoCommand.Execute(e.Parameter);
    }

    private void GotoDiaryDetailed_Tapped(object sender, TappedEventArgs e)
    {
        if (GotoDiaryDetailedCommand is not null)
            GotoDiaryDetailedCommand.Execute(e.Parameter);
    }

    /// <summary>
    /// CanExecute is not checked before Execute here or in the other handlers, so the bound command
    /// must guard itself if it can be disabled.
    /// </summary>
    private void GotoLiveCommand_Tapped(object sender, TappedEventArgs e)
    {
        if (GotoLiveCommand is not null)
            GotoLiveCommand.Execute(e.Parameter);
    }
}
