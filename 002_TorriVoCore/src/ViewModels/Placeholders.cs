using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    // TEMPORARY: replaced by the screens' own files.
    public class HistoryViewModel : MvxViewModel { }
    public class VerbProfileViewModel : MvxViewModel<VerbProfileNavigationParameter> { public override void Prepare(VerbProfileNavigationParameter parameter) { } }
    public class SettingsViewModel : MvxViewModel { }
    public class VerbsViewModel : MvxViewModel { }
    public class RemindersViewModel : MvxViewModel { }
    public class RootViewModel : MvxViewModel { }
}
