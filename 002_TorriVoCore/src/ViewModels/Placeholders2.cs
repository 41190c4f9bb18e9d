using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    // TEMPORARY: replaced by the screens' own files (screens issue).
    public class HistoryViewModel : MvxViewModel { }
    public class VerbProfileViewModel : MvxViewModel<VerbProfileNavigationParameter> { public override void Prepare(VerbProfileNavigationParameter parameter) { } }
    public class VerbsViewModel : MvxViewModel { }
    public class RootViewModel : MvxViewModel { }
}
