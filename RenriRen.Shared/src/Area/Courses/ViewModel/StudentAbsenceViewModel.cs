/*
 * Lets the user edit a list of student absences and hands the list back to the page's opener.
 * OnApplyParameters copies the incoming items into a fresh collection and keeps the caller's
 * TaskCompletionSource, and the save command completes that task with the collection.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models;
using RDC.Maui.Common.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using RenriRen.Shared.Infrastructure.BaseUI;
namespace RenriRen.Shared.Area.Courses.ViewModel;

public class StudentAbsenceViewModel : BasePageViewModel
{
    ObservableRangeCollection<StudentAbsenceItem> _StudentAbsences;
    TaskCompletionSource<IList<StudentAbsenceItem>> resultTask;
    public ICommand SaveStudentAbsencesCommand { get; private set; }
    public ObservableRangeCollection<StudentAbsenceItem> StudentAbsences
    {
        get { return _StudentAbsences; }
        set
        {
            SetProperty(ref _StudentAbsences, value);
        }
    }

    public StudentAbsenceViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
        SaveStudentAbsencesCommand = new AsyncCommand(SaveStudentAbsences);
        StudentAbsences = new ObservableRangeCollection<StudentAbsenceItem>();
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);
        // A new collection for each application keeps items from an earlier opening out of the
        // list.
        StudentAbsences = new ObservableRangeCollection<StudentAbsenceItem>();
        var myparams = (StudentAbsencesParameter)parameters;
        foreach (var item in myparams.Absences)
        {
            StudentAbsences.Add(item);
        }

        // Saving completes this task, so parameters must be applied before the command runs.
        resultTask = myparams.resultTask;
    }

    /// <summary>
    /// The opener receives the same collection instance the view is bound to, not a copy.
    /// </summary>
    Task SaveStudentAbsences()
    {
        // The opener awaits this task to receive the edited list; a second save on one opening
        // is ignored.
        resultTask.TrySetResult(StudentAbsences);
        return Task.CompletedTask;
    }

}
