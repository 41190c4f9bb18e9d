/*
 * Loads typefaces from the application's asset fonts lazily. Each property creates its Typeface on
 * first read and returns that same instance afterwards, so styling views again does not reload
 * font files.
 */
using Android.Graphics;
using Android.App;

namespace TorriVo.Droid
{
	public static class FontCache
	{

		private static Typeface _regular;
		public static Typeface Regular
		{
			get
			{
				if (_regular == null)
				{
					_regular = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Lato-Regular.ttf");
				}

				return _regular;
			}
		}

		private static Typeface _bold;
		public static Typeface Bold
		{
			get
			{
				if (_bold == null)
				{
					_bold = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Lato-Bold.ttf");
				}

				return _bold;
			}
		}

		private static Typeface _heavy;
		public static Typeface Heavy
		{
			get
			{
				if (_heavy == null)
				{
					_heavy = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Lato-Heavy.ttf");
				}

				return _heavy;
			}
		}

		/// <summary>
		/// Hint uses a different font family from the other three properties.
		/// </summary>
		private static Typeface _hint;
		public static Typeface Hint
		{
			get
			{
				if (_hint == null)
				{
					_hint = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/Roboto-Regular.ttf");
				}

				return _hint;
			}
		}


	}
}
