/*
 * Editable grade entry over StudentGradeItem. CurrentGradeValue stores decimal commas as dots, and
 * CurrentNotes switches CommentIcon between two images; both setters raise change events so a
 * bound row refreshes.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
public class StudentGradeItemModel : StudentGradeItem, INotifyPropertyChanged
{
	private string currentGradeValue { get; set; }
	public string CurrentGradeValue
	{
		get => currentGradeValue;
		set
		{
			currentGradeValue = value;
			// Null skips the replace; every comma becomes a dot, so 7,5 is stored as 7.5.
			if (currentGradeValue != null && currentGradeValue.Contains(","))
			{
				currentGradeValue = currentGradeValue.Replace(',', '.');
			}
			RaisePropertyChanged("CurrentGradeValue");
		}
	}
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
			// CommentIcon has a plain auto setter, so its change is announced here after the
			// switch.
			RaisePropertyChanged("CommentIcon");
			RaisePropertyChanged("CurrentNotes");
		}
	}
	/// <summary>
	/// The file name string converts implicitly to an ImageSource.
	/// </summary>
	public ImageSource CommentIcon { get; set; } = "no_comment_icon.png";
	public bool IsGrade { get; set; }
	public bool IsList { get; set; }

	public event PropertyChangedEventHandler PropertyChanged;
	protected void RaisePropertyChanged(string name)
	{
	    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
