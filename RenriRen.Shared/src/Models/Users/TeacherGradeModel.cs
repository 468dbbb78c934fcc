/*
 * Extends the teacher grade record with a list of grade strings and a display title that joins
 * Course and LessonName with a bar.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
public class TeacherGradeModel : TeacherGradeDto, INotifyPropertyChanged
{
    public List<string> GradeList { get; set; }
	public event PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
	/// <summary>
	/// Titles over 28 characters are cut to 23 plus an ellipsis, giving 26 characters.
	/// </summary>
	public string CourseAndLesson
	{
			get
			{
					// A null Course or LessonName concatenates as empty, so the title still
					// contains the " | " separator.
					string title = Course + " | " + LessonName;
					if (title.Length > 28)
					{
							return title.Substring(0, 23) + "...";
					}
					else
					{
							return title;
					}
			}
	}
}
