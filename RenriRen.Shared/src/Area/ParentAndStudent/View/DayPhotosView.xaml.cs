using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

/// <summary>
/// The day's photos of the logged-in student: take or pick a photo, and tap one to see it whole.
/// </summary>
public partial class DayPhotosView : BaseContentPage
{
    public DayPhotosView(DayPhotosViewModel dayPhotosViewModel)
    {
        // Set before InitializeComponent so the XAML bindings resolve against the view model on
        // first load.
        BindingContext = dayPhotosViewModel;
        InitializeComponent();
    }
}
