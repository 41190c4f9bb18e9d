using System;
using MvvmCross.Presenters.Hints;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Asks the root screen to select the tab that shows ViewModelType.
    /// </summary>
    public class ActivateTabHint : MvxPresentationHint
    {
        public ActivateTabHint(Type viewModelType) => ViewModelType = viewModelType;

        public Type ViewModelType { get; }
    }

    /// <summary>
    /// The verb to profile, and the view model it was opened from.
    /// </summary>
    public class VerbProfileNavigationParameter
    {
        public VerbProfileNavigationParameter(Verb verb, Type sourceViewModelType)
        {
            Verb = verb;
            SourceViewModelType = sourceViewModelType;
        }

        public Verb Verb { get; }

        public Type SourceViewModelType { get; }
    }
}
