/*
 * Teacher-course student whose Photo setter raises a change event on each assignment, while
 * NameFirstLetters raises none, so later changes to the initials do not refresh bound views.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
public class StudentSimpleModel : TeacherCoursesDto.CourseLesson.StudentSimple, INotifyPropertyChanged
{
	private ImageSource photo;
	public ImageSource Photo
	{
			get => photo;
			set
			{
					photo = value;
					RaisePropertyChanged("Photo");
			}
	}
	public string NameFirstLetters { get; set; }
	public event PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged(string name)
	{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
