namespace RenriRen.Shared.Dtos;

/// <summary>
/// One student's grade for an evaluation; GradeId is null when no grade is stored yet, and
/// MaxEvaluation is the highest allowed value for numeric evaluations.
/// </summary>
public class StudentGradeItem
{
    public int StudentId { get; set; }
    public string StudentFirstName { get; set; }
    public string StudentLastName { get; set; }
    public int? GradeId { get; set; }
    public string GradeValue { get; set; }
    public string Notes { get; set; }
    public int? MaxEvaluation { get; set; }
}
