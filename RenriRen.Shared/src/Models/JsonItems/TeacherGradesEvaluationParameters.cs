/*
 * JSON shape for one evaluation parameter entry; Newtonsoft maps the camelCase keys id,
 * abbreviation, pass and displayOrder onto these properties.
 */
namespace RenriRen.Shared.Models.JsonItems;

using Newtonsoft.Json;

public class TeacherGradesEvaluationParameters
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("abbreviation")]
    public string Abbreviation { get; set; }

    [JsonProperty("pass")]
    public bool Pass { get; set; }

    [JsonProperty("displayOrder")]
    public int DisplayOrder { get; set; }
}
