using RenriRen.Shared.Area.Courses.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Courses.View;

/// <summary>
/// A teacher's lesson: start it, take absences or mark all present, write personal notes and
/// notes for the students, and open its live link, video or PDF.
/// </summary>
public partial class DiaryDetailedView : BaseContentPage
{
    public DiaryDetailedView(DiaryDetailedViewModel diaryDetailedViewModel)
    {
        // Set before InitializeComponent so the XAML bindings resolve against the view model on
        // first load.
        BindingContext = diaryDetailedViewModel;
        InitializeComponent();
    }
}
