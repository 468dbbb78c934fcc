using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models.Users;
public class ParentStudentModel : ParentStudentDto
{
    public ImageSource Photo { get; set; }
    public string NameFirstLetters { get; set; }

    /// <summary>
    /// A missing first or last name still leaves the separating space.
    /// </summary>
    public string Name => StudentFirstName + " " + StudentLastName;

    public override string ToString()
    {
        return "ParentStudentModel" + " Name:" + Name;
    }
}
