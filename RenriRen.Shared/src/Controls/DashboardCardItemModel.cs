/*
 * Holds the data for one dashboard card: a lesson date, its diaries, and a visibility flag that
 * starts out false.
 */
using RenriRen.Shared.Models;

namespace RenriRen.Shared.Controls;

public class DashboardCardItemModel
{
    public DashboardCardItemModel()
    {
        IsVisible = false;
    }

    public bool IsVisible { get; set; }
    /// <summary>
    /// Uses DateTime.ToString(), so the text follows the current culture.
    /// </summary>
    public string LessonDateStr => LessonDate.ToString();
    public DateTime LessonDate { get; set; }
    public IList<DiaryModel> Diaries { get; set; }
}
