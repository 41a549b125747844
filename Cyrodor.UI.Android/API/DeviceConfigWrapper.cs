/*
 * Snapshots an Android Configuration into the platform-neutral DeviceConfig once, at construction.
 * Orientation becomes Portrait or Landscape, and the screen width and height are copied in dp, not
 * pixels.
 */
using System;
using Android.Content.Res;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core;

namespace Cyrodor.UI.Android.API
{
    public sealed class DeviceConfigWrapper : DeviceConfig
    {
        public override DeviceOrientation Orientation { get; }
        public override int ScreenHeight { get; }
        public override int ScreenWidth { get; }

        public DeviceConfigWrapper(Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // Anything not reported as portrait maps to Landscape.
            Orientation = AndroidUtils.IsPortrait(config) ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
            ScreenWidth = config.ScreenWidthDp;
            ScreenHeight = config.ScreenHeightDp;
        }
    }
}
