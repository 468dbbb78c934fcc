/*
 * Adds display state to a student grade DTO: photo, initials and background color are plain
 * settable values that raise no change events, and computed flags cover a grade dated today, a
 * comment, a value shown against its maximum, and comment-type grades.
 */
using RenriRen.Shared.Dtos;
using System.Text.RegularExpressions;

namespace RenriRen.Shared.Models.Users;
public class StudentGradeModel : StudentGradeDto
{
	ImageSource photo;
    string nameFirstLetters;

	public ImageSource Photo
	{
		get => photo;
		set
		{
			photo = value;
		}
	}
	public string NameFirstLetters
	{
		get => nameFirstLetters;
		set
		{
			nameFirstLetters = value;
		}
	}

	/// <summary>
	/// A null GradeDate becomes default(DateTime), so IsTodayDate is false for it.
	/// </summary>
	DateTime date => this.GradeDate == null ? default : (DateTime)this.GradeDate;
    public bool IsTodayDate => date.Date == DateTime.Today;
	public bool HasComment => !string.IsNullOrEmpty(GradeNotes);
	/// <summary>
	/// An empty GradeValue passes the null check but then fails IsDecimal; a GradeValue of 9.0 with
	/// type 1 and a maximum set gives true.
	/// </summary>
	public bool HasMaxValue => EvaluationTypeMax != null && GradeValue != null && IsDecimal(GradeValue) && EvaluationTypeId == 1;
	public bool HasNotMaxValue => !HasMaxValue && EvaluationTypeId != 3;
	/// <summary>
	/// EvaluationTypeId 3 sets IsComment and clears HasNotMaxValue.
	/// </summary>
	public bool IsComment => EvaluationTypeId == 3;
	Microsoft.Maui.Graphics.Color itemBackgroundColor { get; set; }
    public Microsoft.Maui.Graphics.Color ItemBackgroundColor 
    {
        get => itemBackgroundColor;
        set => itemBackgroundColor = value;
		}
	private bool IsDecimal(string value)
	{
		if (Regex.IsMatch(value, @"^[+]?([0-9]+(?:[\.][0-9]*)?|\.[0-9]+)$"))
		{
			return true;
		}
		return false;
	}
}
