/*
 * Hands out one ShellViewModel, created lazily on first access to Main and held in a static field,
 * so every locator instance shares it. Cleanup forwards to that instance.
 */
namespace EtiqPro.ViewModel
{
    public class ViewModelLocator
    {
        private static ShellViewModel _shellViewModel;
        public static bool IsBusy { get; set; }

        static ViewModelLocator()
        {
        }

        public ShellViewModel Main
        {
            get
            {
                if (_shellViewModel == null)
                    _shellViewModel = new ShellViewModel();

                return _shellViewModel;
            }
        }

        public static void Cleanup()
        {
            _shellViewModel.Cleanup();
        }
    }
}
