namespace RenriRen.Shared.Dtos;

/// <summary>
/// One child of a parent; StudentImageId is null when the child has no photo.
/// </summary>
public class ParentStudentDto
{
    public int StudentId { get; set; }
    public string StudentFirstName { get; set; }
    public string StudentLastName { get; set; }
    public Guid? StudentImageId { get; set; }
    public string EducationClass { get; set; }
    public string Course { get; set; }
}

public class ParentStudentInput
{
    public int ParentId { get; set; }
    public int AcademicPeriodId { get; set; }
}
