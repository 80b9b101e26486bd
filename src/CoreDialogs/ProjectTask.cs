/*
 * Lists the project actions a dialog can request, from setup and printing to page, project and
 * clipboard operations.
 */
namespace PelteMex.CoreDialogs
{
    public enum ProjectTask
    {
        Setup,
        Print,
        PrintAll,
        OpenPage,
        NewBlankPage,
        NewPageFromTemplate,
        NewProjectFromTemplate,
        NewBlankProject,
        EditMacros,
        EditVariables,
        EditActions,
        Delete,
        Copy,
        Paste
    }
}
