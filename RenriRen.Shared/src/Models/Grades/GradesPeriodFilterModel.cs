/*
 * Name and integer id pair, one option in a grades period filter.
 */
namespace RenriRen.Shared.Models.Grades;
public class GradesPeriodFilterModel
{
    public string Name { get; set; }
    public int Id { get; set; }

}
