using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

public partial class AbsencesView : BaseContentPage
{
  public AbsencesView(AbsencesViewModel absencesViewModel)
  {
    // Set before InitializeComponent so XAML bindings resolve against the view model when first
    // created.
    BindingContext = absencesViewModel;

    InitializeComponent();
  }

  protected override bool OnBackButtonPressed()
  {
    // Returning true marks the hardware back press as handled, so Android never pops this page.
    return true;
  }
}
