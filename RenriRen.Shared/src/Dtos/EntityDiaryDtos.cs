namespace RenriRen.Shared.Dtos;

/// <summary>
/// A day of the month that has lessons, for marking the date picker.
/// </summary>
public class EntityDiaryDto
{
    public DateTime DiaryDate { get; set; }
}

/// <summary>
/// EntityType is 1 for a student and 2 for a teacher; EntityId is that student's or teacher's id.
/// </summary>
public class EntityDiaryInput
{
    public int AcademicPeriodId { get; set; }
    public int EntityId { get; set; }
    public int EntityType { get; set; }
    public int Month { get; set; }
    public int Year { get; set; }
}
