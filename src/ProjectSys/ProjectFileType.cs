namespace ProjectSys
{
    /// <summary>
    /// The kinds of project file: the project catalogues (ProjectCache, TemplateCache) and the
    /// project dialogs tell them apart, and a project's "ProjectFileType" property names one.
    /// </summary>
    public enum ProjectFileType
    {
        Project,
        Template,
        ProjectTemplate,
        Gadget,
        MpsPage,
        PageSetFormat,
        PageSetTemplateFormat,
        GadgetFormat
    }
}
