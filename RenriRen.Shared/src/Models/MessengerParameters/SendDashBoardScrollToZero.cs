/*
 * Empty message type; receiving it is the whole signal, since it carries no data.
 */
namespace RenriRen.Shared.Models.MessengerParameters;
public class SendDashBoardScrollToZero
{
    public SendDashBoardScrollToZero()
    {
    }
}
