/*
 * Drives a volume slider plus a mute toggle on rectEvents. The level images' positions follow the
 * slider value. Muting stores the current value and sets the slider to 0, and unmuting restores
 * the stored value. Moving the slider while muted unmutes at the newly chosen level.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZalveNor
{
    public partial class VolumeControl : UserControl
    {
        double oldVolumeValue;
        /// <summary>
        /// onMute is true only between a press and its release on the mute area; isMuted is the
        /// actual muted state.
        /// </summary>
        bool onMute;
        bool isMuted;

        public VolumeControl()
        {
            // Required to initialize variables
            InitializeComponent();
            updateVolumeLevel(sldrVolume.Value);
            sldrVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
        }

        void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isMuted)
            {
                // the volume the user chose is the one that comes back
                oldVolumeValue = sldrVolume.Value;
                // The toggle is called with null arguments. It sees isMuted, unmutes and writes
                // back the value just stored, so the slider stays where the user put it.
                rectEvents_MouseLeftButtonUp(sender, null);
            }

            updateVolumeLevel(sldrVolume.Value);
        }

        public void setVolume(double v)
        {
            // Values outside 0..1 are ignored. The explicit update also covers the case where the
            // value did not change and ValueChanged does not fire.
            if (v >= 0 && v <= 1)
            {
                sldrVolume.Value = v;
                updateVolumeLevel(sldrVolume.Value);
            }
        }

        private void updateVolumeLevel(double v)
        {
            // Maps 0..1 onto a left position of 16..26; e.g. 0.5 gives 21.
            Canvas.SetLeft(imgLevel, 16 + (10 * v));
            Canvas.SetLeft(imgLevelPressed, 16 + (10 * v));
        }

        private void goNormal(object sender, MouseEventArgs e)
        {
            // Leaving while the mute area is still pressed completes the toggle as if released.
            if (onMute)
                rectEvents_MouseLeftButtonUp(sender, null);

            imgVolumeOn.Opacity = 0;
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void goMouseOver(object sender, MouseEventArgs e)
        {
            imgVolumeOn.Opacity = 1;
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        private void rectEvents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            onMute = true;

            imgLevelPressed.Opacity = 1;
            imgVolumePressed.Opacity = 1;
        }

        private void rectEvents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            onMute = false;

            if (!isMuted)
            {
                oldVolumeValue = sldrVolume.Value;
                // isMuted must be set only after this assignment. The ValueChanged fired by
                // setting 0 would otherwise see a muted state and immediately unmute.
                sldrVolume.Value = 0;
                isMuted = true;

                imgLevelPressed.Opacity = 1;
                imgVolumePressed.Opacity = 1;
            }
            else
            {
                // Cleared before the restore so the resulting ValueChanged does not re-enter the
                // toggle.
                isMuted = false;

                sldrVolume.Value = oldVolumeValue;

                imgLevelPressed.Opacity = 0;
                imgVolumePressed.Opacity = 0;
            }
        }
    }
}
