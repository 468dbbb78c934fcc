/*
 * Name and integer id pair, one option in a lesson filter.
 */
namespace RenriRen.Shared.Models.Grades;
public class LessonFilterModel
{
    public string Name { get; set; }
    public int Id { get; set; }
}
