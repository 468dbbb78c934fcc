namespace RenriRen.Shared.Controls;

/// <summary>
/// Values are implicit from 0 in declaration order, so inserting a member shifts every later value.
/// Teacher pages and parent/student pages are separate members.
/// </summary>
public enum PageType
{
    /// <summary>
    /// Electronic register Dashboard
    /// </summary>
    DashboardTabView,
    
    /// <summary>
    /// Teacher: Electronic register diary selection page
    /// </summary>
    DiaryTabView,

    /// <summary>
    /// Parent and students: Electronic register diary for a week
    /// </summary>
    DiaryParentAndStudentTabView,

    /// <summary>
    /// Teacher: Student grades mark entry screen page
    /// </summary>
    GradesView,

    /// <summary>
    /// Parent and student: Student grades historical latest results
    /// </summary>
    GradesParentAndStudentTabView,

    /// <summary>
    /// Teacher: Class groups selection page for assigning students to different groups
    /// </summary>
    GroupsTabView,

    /// <summary>
    /// Teacher: Take attendance page
    /// </summary>
    AbsencesTabView,

    /// <summary>
    /// Parent and student: Backlog of notifications from the school via email, SMS
    /// </summary>
    NotificationTabView
}
