using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    // TEMPORARY: replaced by the screens' own files (settings issue).
    public class SettingsViewModel : MvxViewModel { }
    public class RemindersViewModel : MvxViewModel { }
}
