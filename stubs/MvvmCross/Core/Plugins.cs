// Stand-in for MvvmCross's Messenger and ResxLocalization plugins and its value converters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender) => Sender = sender;
        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken
    {
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<(Type type, Action<MvxMessage> action)> _subscriptions = new List<(Type, Action<MvxMessage>)>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            _subscriptions.Add((typeof(TMessage), message => deliveryAction((TMessage)message)));
            return new MvxSubscriptionToken();
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            foreach (var subscription in _subscriptions.Where(s => s.type.IsInstanceOfType(message)).ToList())
                subscription.action(message);
        }
    }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    /// <summary>
    /// Reads the text named "typeKey.name" from the resx resources it is given.
    /// </summary>
    public class MvxResxTextProvider : MvvmCross.Localization.IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager) => _resourceManager = resourceManager;

        public string GetText(string namespaceKey, string typeKey, string name)
            => _resourceManager.GetString(typeKey + "." + name);
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert((TFrom)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
