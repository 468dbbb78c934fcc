/*
 * Shows a page bound to the view model passed into its constructor, and keeps the hardware back
 * button from leaving it.
 */
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View
{
    public partial class GradesParentAndStudentView : BaseContentPage
    {
        public GradesParentAndStudentView(GradesParentAndStudentViewModel gradesParentAndStudentViewModel)
        {
            // Set before InitializeComponent, so XAML bindings find their source as soon as they
            // are created.
            BindingContext = gradesParentAndStudentViewModel;
            InitializeComponent();
        }
        /// <summary>
        /// Returning true marks the press as handled, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Disable the back button
            return true;
        }
    }
}
