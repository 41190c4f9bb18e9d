/*
 * Maps each position of a sectioned settings table to a row kind, then creates and fills a
 * matching view holder. GetItemViewType reads the index path: item index -1 is a section header,
 * -2 is a footer, and any other index is classified by the type of its item view model.
 * OnCreateViewHolder inflates a layout for that kind and passes in the shared theme.
 * OnBindViewHolder sets the header text, footer text or item view model, then calls
 * OnDidBindViewHolder. Section counts, texts and items come from members that subclasses override.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    public class ConfigurationRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        /// <summary>
        /// Footer rows whose footer text is null use this layout, because GetItemViewType picks
        /// EmptyPlaceholder for them.
        /// </summary>
        private const int HeaderPlaceholderLayout = Resource.Layout.row_empty_placeholder;
        private const int FooterLayout = Resource.Layout.holder_section_footer;
        private const int HeaderLayout = Resource.Layout.holder_section_header;
        private const int ActionLayout = Resource.Layout.holder_setting_action;
        private const int InputLayout = Resource.Layout.holder_setting_input;
        private const int ProLayout = Resource.Layout.holder_setting_pro;
        private const int RadioButtonLayout = Resource.Layout.holder_setting_radio;
        private const int SwitchLayout = Resource.Layout.SwitchCell;
        private const int TimeLayout = Resource.Layout.holder_setting_time;

        public ConfigurationRecyclerViewAdapter(ITableViewModel viewModel) : base(viewModel)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            // The view model must implement IThemedViewModel or this cast throws; every holder
            // created here gets the same theme object.
            var theme = ((IThemedViewModel)ViewModel).Theme;

            // viewType is the value GetItemViewType returned, so each ItemType here pairs with one
            // layout and one holder class; Error, or any other value, falls to default and yields
            // null.
            switch ((ItemType)viewType)
            {
                case ItemType.EmptyPlaceholder:
                    // The placeholder row reuses HeaderViewHolder to get its theme colours;
                    // OnBindViewHolder has no case for EmptyPlaceholder, so nothing is ever bound
                    // into it.
                    return new HeaderViewHolder(inflater.Inflate(HeaderPlaceholderLayout, parent, false), theme);
                case ItemType.Header:
                    return new HeaderViewHolder(inflater.Inflate(HeaderLayout, parent, false), theme);
                case ItemType.Footer:
                    return new FooterViewHolder(inflater.Inflate(FooterLayout, parent, false), theme);
                case ItemType.Switch:
                    return new SwitchViewHolder(inflater.Inflate(SwitchLayout, parent, false), theme);
                case ItemType.RadioButton:
                    return new RadioButtonViewHolder(inflater.Inflate(RadioButtonLayout, parent, false), theme);
                case ItemType.Input:
                    return new InputViewHolder(inflater.Inflate(InputLayout, parent, false), theme);
                case ItemType.TimeInput:
                    return new TimeInputViewHolder(inflater.Inflate(TimeLayout, parent, false), theme);
                case ItemType.Action:
                    return new ActionViewHolder(inflater.Inflate(ActionLayout, parent, false), theme);
                case ItemType.Pro:
                    return new ProViewHolder(inflater.Inflate(ProLayout, parent, false), theme);
                default:
                    return null;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The position is turned back into a section index and an item index; for header and
            // footer rows GetItem is called with a negative item index.
            var indexPath = GetIndexPathWithPosition(position);
            var itemType = (ItemType)GetItemViewType(position);
            var item = GetItem(indexPath);

            switch (itemType)
            {
                case ItemType.Header:
                    var headerHolder = holder as HeaderViewHolder;
                    // Title is null when the inflated layout has no view with the title id, so the
                    // text is set only when that view exists.
                    if (headerHolder.Title != null)
                    {
                        headerHolder.Title.Text = HeaderForSection(indexPath.SectionIndex);
                    }
                    break;
                case ItemType.Footer:
                    var footerHolder = holder as FooterViewHolder;
                    if (footerHolder.Title != null)
                    {
                        footerHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                    }
                    break;
                case ItemType.Switch:
                    (holder as SwitchViewHolder).SetViewModel(item as SwitchCellViewModel);
                    break;
                case ItemType.RadioButton:
                    (holder as RadioButtonViewHolder).SetViewModel(item as SingleSelectionCellViewModel);
                    break;
                case ItemType.Input:
                    (holder as InputViewHolder).SetViewModel(item as InputCellViewModel);
                    break;
                case ItemType.TimeInput:
                    (holder as TimeInputViewHolder).SetViewModel(item as TimeInputCellViewModel);
                    break;
                case ItemType.Action:
                    (holder as ActionViewHolder).SetViewModel(item as ActionCellViewModel);
                    break;
                case ItemType.Pro:
                    var proHolder = holder as ProViewHolder;
                    var proViewModel = item as ProCellViewModel;
                    proHolder.SetViewModel(proViewModel);
                    // A new closure is stored on every bind, so a tap runs the selection command
                    // with the view model bound most recently.
                    proHolder.ClickAction = () => ViewModel.OnCellSelectionCommand.Execute(proViewModel);
                    break;
            }

            // Runs after every bind, header and footer rows included, where item is whatever
            // GetItem returned for a negative index.
            OnDidBindViewHolder(holder, item, itemType);
        }

        /// <summary>
        /// Empty hook that subclasses override to attach behaviour tied to their own view model,
        /// such as click actions.
        /// </summary>
        protected virtual void OnDidBindViewHolder(RecyclerView.ViewHolder holder, object item, ItemType itemType)
        {
        }

        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);
            if (indexPath.ItemIndex == -1)
            {
                return (int)ItemType.Header;
            }
            if (indexPath.ItemIndex == -2)
            {
                // A footer row whose text is null becomes an EmptyPlaceholder, so a section with
                // no footer text shows the placeholder layout instead of a blank footer.
                if (FooterForSection(indexPath.SectionIndex) == null)
                {
                    return (int)ItemType.EmptyPlaceholder;
                }
                return (int)ItemType.Footer;
            }

            // The type tests run in order and the first match wins, so an item that passes more
            // than one test is classified by the earlier one.
            var item = GetItem(indexPath);
            if (item is SwitchCellViewModel)
            {
                return (int)ItemType.Switch;
            }
            if (item is SingleSelectionCellViewModel)
            {
                return (int)ItemType.RadioButton;
            }
            if (item is InputCellViewModel)
            {
                return (int)ItemType.Input;
            }
            if (item is TimeInputCellViewModel)
            {
                return (int)ItemType.TimeInput;
            }
            if (item is ProCellViewModel)
            {
                return (int)ItemType.Pro;
            }
            if (item is ActionCellViewModel)
            {
                return (int)ItemType.Action;
            }
            // An item of none of the listed types maps to Error, for which OnCreateViewHolder
            // returns null.
            return (int)ItemType.Error;
        }

        /// <summary>
        /// These numeric values are passed to RecyclerView as view types and cast back in
        /// OnCreateViewHolder and OnBindViewHolder.
        /// </summary>
        public enum ItemType
        {
            Error = 0,
            EmptyPlaceholder = 1,
            Header = 2,
            Footer = 3,
            Switch = 4,
            RadioButton = 5,
            Input = 6,
            TimeInput = 7,
            Action = 8,
            Pro = 9,
        }
    }
}
