namespace EtiqPro.Common
{
    /// <summary>
    /// View model affiché dans un onglet de la fenêtre principale
    /// </summary>
    public interface ITabViewModel
    {
        string Id { get; }
        string DisplayName { get; }
    }
}
