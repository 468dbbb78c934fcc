/*
 * SQLite row for the NotificationMsg table, holding a user's notification with title, body, link,
 * two dates, and a read flag with its computed inverse.
 */
using System;
using SQLite;
namespace RenriRen.Shared.Models.Database;
[Table("NotificationMsg")]
public class NotificationMsgDbModel : BaseDbModel
{
    public DateTime Date { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public string Link { get; set; }
    public DateTime IssueDate { get; set; }
    public bool IsRead { get; set; }
    public bool IsNotRead => !IsRead;
    public string UserName { get; set; }
}
