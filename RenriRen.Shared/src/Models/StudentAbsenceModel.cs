/*
 * Adds display strings to the absence DTO, plus a type initial and color the caller assigns.
 */
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models;

public class StudentAbsenceModel : StudentAbsenceDto
{
	public string AbsenceDateString => AbsenseDate.ToString("dd.MM.yyyy");

	/// <summary>
	/// Both times in 24-hour form, for example 08:00 - 08:45.
	/// </summary>
	public string AbsenceTime => AbsenseTimeFrom.ToString("HH:mm") +	" - " + AbsenseTimeTo.ToString("HH:mm");

	public string AbsenceTypeFirstLetter { get; set; }

	public Color AbsenceTypeColor { get; set; }
}
