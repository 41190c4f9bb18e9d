/*
 * Squircle drawable for answer buttons, with a background colour, chosen corners and no shadow.
 */
using Android.Graphics;

namespace TorriVo.Droid
{
    public class RateButtonShape : SquircleShape
    {
        public RateButtonShape(Color backgroundColor, Squircle.Corners corners) :
            base(SquircleType.AnswerButton, backgroundColor, null, null, corners)
        {
        }
    }
}
