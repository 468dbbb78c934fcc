/*
 * Gets a notification token string asynchronously.
 */
using System.Threading.Tasks;

namespace RenriRen.Shared.Infrastructure.Interfaces;
public interface INotificationServices
{
    Task<string> GetToken();
}
