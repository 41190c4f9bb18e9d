using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// What Pro adds, its price, and buying or restoring it through the store. Only a purchase the
    /// store reports as made turns the app Pro; anything else is explained to the learner.
    /// </summary>
    public class ProViewModel : TabViewModel
    {
        readonly State _state;
        readonly IInAppBillingService _billingService;
        readonly MvxInteraction<OkAlertPayload> _alertInteraction = new MvxInteraction<OkAlertPayload>();
        string _price;

        public ProViewModel(State state, Theme theme, IInAppBillingService billingService)
            : base("tab_pro", theme)
        {
            _state = state;
            _billingService = billingService;
            BuyCommand = new MvxAsyncCommand(() => Complete(_billingService.PurchaseItemAsync()));
            RestoreCommand = new MvxAsyncCommand(() => Complete(_billingService.WasItemPurchasedAsync()));
        }

        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;

        public bool IsProVersion => _state.IsProVersion;

        /// <summary>
        /// The thanks once bought, the feature title before.
        /// </summary>
        public string Title => Tools.GetText(this, IsProVersion ? "thanksTitle" : "featureTitle");

        public string Features => Tools.GetText(this, "features");

        /// <summary>
        /// The store's price; empty until the store answers.
        /// </summary>
        public string Price
        {
            get => _price ?? string.Empty;
            private set => SetProperty(ref _price, value);
        }

        public string PriceHint => Tools.GetText(this, "hint.price");

        public string BuyBtnLabel => Tools.GetText(this, "buyBtn");

        public string RestoreBtnLabel => Tools.GetText(this, "restoreBtn");

        public IMvxAsyncCommand BuyCommand { get; }

        public IMvxAsyncCommand RestoreCommand { get; }

        public override async Task Initialize()
        {
            await base.Initialize();

            var product = await _billingService.FetchProductInfoAsync();
            Price = product?.LocalizedPrice;
        }

        async Task Complete(Task<PurchaseResult> request)
        {
            if (await request == PurchaseResult.Purchased)
            {
                _state.SaveProPurchase();
                RaisePropertyChanged(nameof(IsProVersion));
                RaisePropertyChanged(nameof(Title));
                return;
            }

            // The store's own reason when it gave one; a pending payment or no purchase on record
            // leave none.
            _alertInteraction.Raise(new OkAlertPayload
            {
                Title = Tools.GetText(this, "featureTitle"),
                Description = _billingService.LastExceptionMessage ?? Tools.GetText(this, "notPurchased"),
                OkBtnTitle = Tools.GetText("shared", "btn.ok")
            });
        }
    }
}
