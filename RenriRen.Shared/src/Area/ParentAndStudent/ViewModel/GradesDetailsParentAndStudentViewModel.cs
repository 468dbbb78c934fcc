/*
 * Shows a single grade in detail. OnApplyParameters takes the StudentGradeModel from a
 * GradesDetailsParameter. OnNavigatedTo starts loading the teacher's picture in the background and
 * builds a one-entry chart series pairing the grade with its maximum. The teacher image comes from
 * a preloaded photo or a downloaded profile picture, with the teacher's initials as a fallback.
 */
using ABPConnector;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos.Profile;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using System;
using System.Threading.Tasks;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class GradesDetailsParentAndStudentViewModel : BasePageViewModel
{
    private readonly IProfileAppService ProfileAppService;

    /// <summary>
    /// Holds exactly one StudentGrade, with the maximum and the grade value both kept as strings.
    /// </summary>
    private ObservableRangeCollection<StudentGrade> _ChartDiagram;
    private StudentGradeModel _SelectedGrade;
    private ImageSource _Photo;
    private string _NameFirstLetters;
    private int _MaxValue;

    public ObservableRangeCollection<StudentGrade> ChartDiagram
    {
        get => _ChartDiagram;
        set => SetProperty(ref _ChartDiagram, value);
    }
    public StudentGradeModel SelectedGrade
    {
        get => _SelectedGrade;
        set => SetProperty(ref _SelectedGrade, value);
    }
    public ImageSource Photo
    {
        get => _Photo;
        set => SetProperty(ref _Photo, value);
    }
    public string NameFirstLetters
    {
        get => _NameFirstLetters;
        set => SetProperty(ref _NameFirstLetters, value);
    }
    public int MaxValue
    {
        get => _MaxValue;
        set => SetProperty(ref _MaxValue, value);
    }

    public GradesDetailsParentAndStudentViewModel(IDependencyObj dependencyObj, IProfileAppService profileAppService) : base(dependencyObj)
    {
        ChartDiagram = new ObservableRangeCollection<StudentGrade>();
        ProfileAppService = profileAppService;
        // An empty model lets OnNavigatedTo run even when no parameter was applied.
        SelectedGrade = new StudentGradeModel();
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);

        if (parameters == null)
            return;

        // Any parameter type other than GradesDetailsParameter makes this cast throw an
        // InvalidCastException.
        var parameter = (GradesDetailsParameter)parameters;
        SelectedGrade = parameter.StudentGradeModel;
    }
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Not awaited, so the chart is built immediately while the picture loads.
        AsyncRunner.Run(SetTeacherImageSourceAsync(SelectedGrade));
        decimal d;
        bool isDecimal = decimal.TryParse(SelectedGrade.GradeValue, out d);

        ChartDiagram = new ObservableRangeCollection<StudentGrade>();
        // Falls back to a chart of 0 out of 100 when there is no maximum, when the grade does not
        // parse as a decimal, or when the evaluation type id is 3. Example: grade "8.5" with
        // maximum 10 gives MaxValue 10 and the entry ("10", "8.5").
        if (SelectedGrade.EvaluationTypeMax == null || isDecimal == false || SelectedGrade.EvaluationTypeId == 3)
        {
            MaxValue = 100;
            ChartDiagram.Add(new StudentGrade(MaxValue.ToString(), "0"));
        }
        else
        {
            MaxValue = Convert.ToInt32(SelectedGrade.EvaluationTypeMax);
            ChartDiagram.Add(new StudentGrade(MaxValue.ToString(), SelectedGrade.GradeValue));
        }
    }

    /// <summary>
    /// The choice runs in order: a preloaded photo first, then initials when there is no picture
    /// id, then the downloaded picture, and initials again if that download yields nothing. Both
    /// fields are reset first so nothing from a previous grade is left behind.
    /// </summary>
    private async Task SetTeacherImageSourceAsync(StudentGradeModel studentGradeModel)
    {
        Photo = null;
        NameFirstLetters = string.Empty;

        if (studentGradeModel.Photo != null)
        {
            Photo = studentGradeModel.Photo;
            return;
        }

        if (studentGradeModel.TeacherPictureId == null)
        {
            // The initials are the first character of the first name followed by the first
            // character of the last name.
            NameFirstLetters = studentGradeModel.TeacherFirstName.Substring(0, 1) + studentGradeModel.TeacherLastName.Substring(0, 1);
            return;
        }

        var photo = (await FetchProfilePictureOrNullAsync(studentGradeModel.TeacherPictureId.Value));
        if (photo == null)
        {
            NameFirstLetters = studentGradeModel.TeacherFirstName.Substring(0, 1) + studentGradeModel.TeacherLastName.Substring(0, 1);
            return;
        }

        // The factory makes a new stream over the same bytes each time the image source asks for
        // one.
        Photo = ImageSource.FromStream(() => new System.IO.MemoryStream(photo));
    }

    private async Task<byte[]> FetchProfilePictureOrNullAsync(Guid pictureId)
    {

        // Starts with a null picture, so if the callback does not run, the method returns null and
        // the caller shows initials.
        GetProfilePictureOutput output = new GetProfilePictureOutput(null);
        await CallWithCallBackAsync<GetProfilePictureOutput>(async () =>
        {
            return await ProfileAppService.GetProfilePictureById(pictureId);
        },
        result =>
        {
            output = result;
            return Task.CompletedTask;
        });
        // The picture arrives as Base64 text and is decoded to bytes. Null or empty text gives
        // null.
        return string.IsNullOrEmpty(output.ProfilePicture) ? null : Convert.FromBase64String(output.ProfilePicture);
    }

    /// <summary>
    /// Chart entry. The constructor takes the maximum first and the value second, the reverse of
    /// the property order.
    /// </summary>
    public class StudentGrade
    {
        public string GradeValue { get; set; }
        public string EvaluationTypeMax { get; set; }
        public StudentGrade(string max, string value)
        {
            GradeValue = value;
            EvaluationTypeMax = max;
        }
    }
}
