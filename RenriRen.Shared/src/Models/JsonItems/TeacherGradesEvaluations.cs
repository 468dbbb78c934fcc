/*
 * JSON shape for an evaluation definition, mapped by Newtonsoft from camelCase keys; MaxEvaluation
 * and EvalParameters arrive as strings and are not parsed here.
 */
namespace RenriRen.Shared.Models.JsonItems;

using Newtonsoft.Json;

public class TeacherGradesEvaluations
{
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("maxEvaluation")]
    public string MaxEvaluation { get; set; }

    [JsonProperty("evaluationTypeId")]
    public int EvaluationTypeId { get; set; }

    [JsonProperty("evalParameters")]
    public string EvalParameters { get; set; }

    [JsonProperty("isRepeat")]
    public bool IsRepeat { get; set; }
}
