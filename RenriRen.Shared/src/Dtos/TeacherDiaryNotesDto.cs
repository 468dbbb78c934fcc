/*
 * Carries teacher and diary ids, note text and an absences-submitted flag.
 */
using System.Text.Json.Serialization;

namespace RenriRen.Shared.Dtos;

public class TeacherDiaryNotesDto
{
    public int TeacherId { get; set; }
    public int DiaryId { get; set; }
    public string Notes { get; set; }
    public bool AbsencesSubmitted { get; set; }
}
