/*
 * Single-flag holder; unlike the database models beside it, it has no base key.
 */
namespace RenriRen.Shared.Models.Database;
public class XamarinMigration
{
    public bool HasMigrate { get; set; }
}
