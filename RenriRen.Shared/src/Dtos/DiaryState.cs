/*
 * Diary states spaced ten apart; InProgress has the highest value despite its place in the order.
 */
namespace RenriRen.Shared.Dtos;

public enum DiaryState
{
    Scheduled = 10,
    Completed = 20,
    Cancelled = 30,
    InProgress = 40
}
