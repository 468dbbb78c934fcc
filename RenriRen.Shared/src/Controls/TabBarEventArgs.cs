/*
 * Carries which page is current when a tab bar event is raised.
 */
namespace RenriRen.Shared.Controls;

public class TabBarEventArgs : EventArgs
{
    public PageType CurrentPage { get; private set; }

    public TabBarEventArgs(PageType currentPage)
    {
        CurrentPage = currentPage;
    }
}
