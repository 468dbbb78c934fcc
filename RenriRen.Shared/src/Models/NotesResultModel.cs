/*
 * Pairs a notes string with an OkResult flag; no logic.
 */
namespace RenriRen.Shared.Models;

public class NotesResultModel
{
    public String Notes { get; set; }

    public bool OkResult { get; set; }
}
