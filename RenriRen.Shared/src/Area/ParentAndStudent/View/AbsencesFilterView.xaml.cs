/*
 * Content page that takes its view model through the constructor and binds to it.
 */
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

public partial class AbsencesFilterView : BaseContentPage
{
    public AbsencesFilterView(AbsencesFilterViewModel absencesFilterViewModel)
    {
        // Set before InitializeComponent so bindings declared in the XAML resolve against this
        // view model as soon as they are created.
        this.BindingContext = absencesFilterViewModel;
        InitializeComponent();
    }
}
