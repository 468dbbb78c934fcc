using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class DiaryView : BaseContentPage
{
    public DiaryView(DiaryViewModel diaryViewModel)
    {
        // Set before InitializeComponent so the XAML bindings, including each card's commands,
        // resolve against this view model.
        BindingContext = diaryViewModel;
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // A tab root: the hardware back press is consumed.
        return true;
    }
}
