namespace Plugin.Sdk.Wpf.Interfaces
{
    /// <summary>
    /// Builds the content of a view model's window. Views are plain classes that build their
    /// controls in code, so the plug-in's types still load where WPF is missing.
    /// </summary>
    public interface IView<in TViewModel>
    {
        object CreateContent(TViewModel viewModel);
    }
}
