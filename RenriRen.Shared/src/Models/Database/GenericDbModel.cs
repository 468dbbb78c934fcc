/*
 * Key/value row with no Table attribute, so SQLite names its table after the class.
 */
using SQLite;
namespace RenriRen.Shared.Models.Database;
public class GenericDbModel : BaseDbModel
{
    public string Key { get; set; }
    public string Value { get; set; }
}
