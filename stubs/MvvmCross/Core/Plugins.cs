// Stand-in for MvvmCross's Messenger and ResxLocalization plugins and its value converters.
using System;
using System.Globalization;
using System.Resources;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Nothing reads a message's sender, so it is not kept.
    /// </summary>
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
        }
    }

    public interface IMvxMessenger
    {
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        /// <summary>
        /// Nothing in the app subscribes, so a message has no one to go to.
        /// </summary>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
        }
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    /// <summary>
    /// Reads the text named "typeKey.name" from the resx resources it is given.
    /// </summary>
    public class MvxResxTextProvider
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
