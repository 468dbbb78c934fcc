/*
 * Holds a display name and an integer id, one entry in an absences type filter list.
 */
namespace RenriRen.Shared.Models.Absences;
public class AbsencesTypeFilterModel
{
    public string Name { get; set; }
    public int Id { get; set; }
}
