/*
 * Relays taps on a row to whatever ClickAction holds at that moment, and callers may replace it
 * after construction; the click handler is attached in the constructor and removed when the holder
 * is disposed.
 */
using System;
using Android.Views;

namespace TorriVo.Droid
{
    public class ClickableViewHolder : NonRecyclableHolder
    {
        public Action ClickAction { get; set; }

        public ClickableViewHolder(View itemView) : base(itemView)
        {
            ItemView.Click += OnItemClicked;
        }

        private void OnItemClicked(object sender, EventArgs e)
        {
            ClickAction?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemView.Click -= OnItemClicked;
            }
            base.Dispose(disposing);
        }
    }
}
