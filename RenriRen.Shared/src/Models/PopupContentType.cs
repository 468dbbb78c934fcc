/*
 * Kinds of popup content numbered from 1, so zero matches none.
 */
namespace RenriRen.Shared.Models;

public enum PopupContentType
{
    PDF = 1,
    WebView = 2,
    Photo = 3
}
