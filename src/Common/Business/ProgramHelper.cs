namespace EtiqPro.Common.Business
{
    /// <summary>
    /// State of the running program: demo mode (trial licence) and expert mode.
    /// </summary>
    public sealed class ProgramHelper
    {
        public static ProgramHelper Instance { get; } = new ProgramHelper();

        private ProgramHelper() { }

        public bool IsDemo { get; set; }

        public bool IsModeExpert { get; set; }

        // Licence owners and keys of the label components: none is made, so they stay null.
        public string EditorOwner { get; }
        public string EditorKey { get; }
        public string SDKOwner { get; }
        public string SDKKey { get; }
    }
}
