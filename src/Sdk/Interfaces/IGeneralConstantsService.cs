namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// The plug-in's own constants that the start reads.
    /// </summary>
    public interface IGeneralConstantsService
    {
        string IikoUserPin { get; }
        string ReleaseVersion { get; }
        string ProjectName { get; }
    }
}
