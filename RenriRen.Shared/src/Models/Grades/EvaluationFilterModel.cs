/*
 * Evaluation filter option: a name and id, plus the evaluation type id, its parameter string and a
 * repeat flag.
 */
namespace RenriRen.Shared.Models.Grades;
public class EvaluationFilterModel
{
    public string Name { get; set; }
    public int Id { get; set; }
    public int EvaluationTypeId { get; set; }
    public string EvalParameters { get; set; }
    public bool IsRepeat { get; set; }
}
