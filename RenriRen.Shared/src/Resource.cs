/*
 * Exposes the Android resource designer class under this project's namespace.
 */
namespace RenriRen.Shared;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
