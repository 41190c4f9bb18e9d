/*
 * Draws a card-shaped squircle background and keeps the squircle corners of two answer buttons in
 * step with it. Each time the card's superellipse is rebuilt for new bounds, the card's radius is
 * handed to both buttons' RateButtonShape backgrounds.
 */
using Android.Widget;
using Android.Graphics;

namespace TorriVo.Droid
{
    public class CardShape : SquircleShape
    {
        readonly ImageButton _incorrectBtn;
        readonly ImageButton _correctBtn;

        public CardShape(Color backgroundColor, Color shadowColor, ImageButton incorrectBtn, ImageButton correctBtn) :
            base(SquircleType.Card, backgroundColor, shadowColor, null, Squircle.Corners.All)
        {
            _incorrectBtn = incorrectBtn;
            _correctBtn = correctBtn;
        }

        protected override void UpdateSuperellipse(int width, int height)
        {
            base.UpdateSuperellipse(width, height);

            // squircle button corners change when view's bounds are changed
            if (_incorrectBtn != null && _correctBtn != null)
            {
                if (_incorrectBtn.Background is RateButtonShape incorrectBtnShape)
                {
                    if (_correctBtn.Background is RateButtonShape correctBtnShape)
                    {
                        // Both buttons get the same radius, computed from the card's current size.
                        // If either button is null or has another kind of background, neither
                        // button is touched.
                        var radiusMax = FindRadius(width, height);
                        incorrectBtnShape.EnforceRadius(radiusMax);
                        correctBtnShape.EnforceRadius(radiusMax);
                    }
                }
            }
        }
    }
}
