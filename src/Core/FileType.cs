namespace PelteMex.Core
{
    /// <summary>
    /// The kinds of file the program opens, saves, embeds or accepts by drag and drop.
    /// FileExtensionManager gives each its extensions.
    /// </summary>
    public enum FileType
    {
        Unknown,
        All,
        Project,
        ProjectXml,
        ProjectTemplate,
        Template,
        CategorizedTemplate,
        CategorizedTemplateSample,
        SampleProjectTemplate,
        MarketProject,
        Gadget,
        Evnelia7_Overlay,
        Package,
        Image,
        ImageFile,
        Picture,
        BitmapImage,
        Wmf,
        Media,
        Sound,
        SoundRecord,
        RecSound,
        AudioFile,
        Video,
        Movie,
        Text,
        TextDocs,
        Txt,
        WordCell,
        LinguisticFile,
        InputDataFile,
        SwitchConfiguration,
        ExecutableFile
    }
}
