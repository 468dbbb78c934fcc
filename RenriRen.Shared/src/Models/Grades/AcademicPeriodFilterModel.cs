/*
 * Name and integer id pair, one option in an academic period filter.
 */
namespace RenriRen.Shared.Models.Grades;
public class AcademicPeriodFilterModel
{
    public string Name { get; set; }
    public int Id { get; set; }

}
