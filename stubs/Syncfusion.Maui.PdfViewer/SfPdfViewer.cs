// Stand-in for the Syncfusion.Maui.PdfViewer package (not served here): only the members this app calls.
namespace Syncfusion.Maui.PdfViewer;

/// <summary>Shows a PDF document; the stand-in renders no pages, it only keeps the document (a Stream).</summary>
public class SfPdfViewer : View
{
    public static readonly BindableProperty DocumentSourceProperty =
        BindableProperty.Create(nameof(DocumentSource), typeof(object), typeof(SfPdfViewer));

    public static readonly BindableProperty ShowScrollHeadProperty =
        BindableProperty.Create(nameof(ShowScrollHead), typeof(bool), typeof(SfPdfViewer), true);

    public object DocumentSource
    {
        get => GetValue(DocumentSourceProperty);
        set => SetValue(DocumentSourceProperty, value);
    }

    public bool ShowScrollHead
    {
        get => (bool)GetValue(ShowScrollHeadProperty);
        set => SetValue(ShowScrollHeadProperty, value);
    }
}
