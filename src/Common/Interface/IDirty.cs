namespace EtiqPro.Common.Interface
{
    /// <summary>
    /// Objet qui sait s'il a des modifications non enregistrées
    /// </summary>
    public interface IDirty
    {
        bool IsDirty();
        void SetDirty(bool isDirty);
    }
}
