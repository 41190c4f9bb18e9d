/*
 * Base for row holders that are marked, when constructed, as not to be reused by RecyclerView.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace TorriVo.Droid
{
    public class NonRecyclableHolder : RecyclerView.ViewHolder
    {
        public NonRecyclableHolder(View itemView) : base(itemView)
        {
            IsRecyclable = false;
        }
    }
}
