/*
 * Name/value row; it has no Table attribute, so its table takes the class name.
 */
using SQLite;
namespace RenriRen.Shared.Models.Database;
public class LanguageDbModel : BaseDbModel
{
    public string Name { get; set; }
    public string Value { get; set; }
}
