/*
 * Editable per-student grade entry over the filter DTO's student. CurrentNotes switches
 * CommentIcon between two images and raises events for both, and CurrentGradeValue stores commas
 * as dots, so a typed 6,25 is held as 6.25. IsGrade and IsList are plain flags that raise no
 * change events.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
public class StudentModel : TeacherGradeFiltersDto.GradeCourseLesson.Student, INotifyPropertyChanged
{
    private string currentNotes { get; set; }
	public string CurrentNotes
	{
		get => currentNotes;
		set
		{
			currentNotes = value;
			if (!string.IsNullOrEmpty(currentNotes))
			{
				CommentIcon = "comment_icon.png";
			}
			else
			{
				CommentIcon = "no_comment_icon.png";
			}
			// CommentIcon's auto setter raises nothing, so the icon change is announced here.
			RaisePropertyChanged("CommentIcon");
			RaisePropertyChanged("CurrentNotes");
		}
	}
	public ImageSource CommentIcon { get; set; } = "no_comment_icon.png";
	private string currentGradeValue { get; set; }
	public string CurrentGradeValue
	{
		get => currentGradeValue;
		set
		{
			currentGradeValue = value;
			// Every comma is replaced, so 1,2,3 becomes 1.2.3; null is kept as null.
			if (currentGradeValue != null && currentGradeValue.Contains(","))
			{
				currentGradeValue = currentGradeValue.Replace(',', '.');
			}
			RaisePropertyChanged("CurrentGradeValue");
		}
	}
		public bool IsGrade { get; set; }
		public bool IsList { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string name)
		{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
}
