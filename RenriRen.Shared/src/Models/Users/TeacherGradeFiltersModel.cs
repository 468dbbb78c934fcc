/*
 * Adds INotifyPropertyChanged to the teacher grade filters DTO; RaisePropertyChanged notifies any
 * subscribers with the given property name.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
public class TeacherGradeFiltersModel : TeacherGradeFiltersDto, INotifyPropertyChanged
{

	public event PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
