/*
 * Provides a two-state image button built from three stacked images (normal, pressed, hover),
 * switched by visibility and swapped between two image sets by state 0 or 1. Pressing shows the
 * pressed image. Releasing or leaving while pressed calls unpress, which toggles state when
 * autoSwitch is on and raises buttonClickedEvent. The react flag ties a release or leave to a
 * press that began on this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace ZalveNor
{
    public delegate void buttonClicked( object sender );
    
    public partial class ButtonState : UserControl
    {
        public event buttonClicked buttonClickedEvent;
        /// <summary>
        /// Only 0 or 1 are ever assigned here; it selects which image set is shown.
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// When false, a press neither hides the hover image nor toggles state, but the click event
        /// is still raised.
        /// </summary>
        public bool autoSwitch { get; set; }
        /// <summary>
        /// Set on press and cleared by release or leave, so a release without a press on this
        /// control raises nothing.
        /// </summary>
        bool react;

        // Images
        BitmapImage bmiImgNorm_1;
        BitmapImage bmiImgNorm_2;
        BitmapImage bmiImgPress_1;
        BitmapImage bmiImgPress_2;
        BitmapImage bmiImgOver_1;
        BitmapImage bmiImgOver_2;

        public ButtonState()
        {
            InitializeComponent();

            initImages();

            autoSwitch = true;
            state = 0;
        }

        private void initImages()
        {
            bmiImgNorm_1 = new BitmapImage(new Uri("../Images/Button_Play_Pause/norm_1.png", UriKind.Relative));
            bmiImgNorm_2 = new BitmapImage(new Uri("../Images/Button_Play_Pause/norm_2.png", UriKind.Relative));
            bmiImgPress_1 = new BitmapImage(new Uri("../Images/Button_Play_Pause/pressed_1.png", UriKind.Relative));
            bmiImgPress_2 = new BitmapImage(new Uri("../Images/Button_Play_Pause/pressed_2.png", UriKind.Relative));
            bmiImgOver_1 = new BitmapImage(new Uri("../Images/Button_Play_Pause/over_1.png", UriKind.Relative));
            bmiImgOver_2 = new BitmapImage(new Uri("../Images/Button_Play_Pause/over_2.png", UriKind.Relative));

            imgNorm.Source = bmiImgNorm_1;
            imgPress.Source = bmiImgPress_1;
            imgOver.Source = bmiImgOver_1; 
        }

        /// <summary>
        /// Replaces only the displayed source; the next setState or toggle reinstates the built-in
        /// images, and the same holds for setImgPress and setImgOver.
        /// </summary>
        public void setImgNorm(string path)
        {
            BitmapImage newImg = new BitmapImage(new Uri(path, UriKind.Relative));
            imgNorm.Source = newImg;
        }

        public void setImgPress(string path)
        {
            BitmapImage newImg = new BitmapImage(new Uri(path, UriKind.Relative));
            imgPress.Source = newImg;
        }

        public void setImgOver(string path)
        {
            BitmapImage newImg = new BitmapImage(new Uri(path, UriKind.Relative));
            imgOver.Source = newImg;
        }

        private void rectEvents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            react = true;

            if (autoSwitch == true)
                imgOver.Visibility = Visibility.Collapsed;

            imgPress.Visibility = Visibility.Visible;
        }

        private void rectEvents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (react == true)
            {
                unpress(true);
                react = false;
            }
        }

        /// <summary>
        /// Leaving while still pressed also runs unpress, so it toggles state and raises the click
        /// event like a release, only without showing the hover image.
        /// </summary>
        private void rectEvents_MouseLeave(object sender, MouseEventArgs e)
        {
            imgOver.Visibility = Visibility.Collapsed;

            if (react == true)
            {
                unpress(false);
                react = false;
            }
        }

        /// <summary>
        /// Any non-zero value maps to state 1; no event is raised, so callers can sync the look
        /// without triggering a click.
        /// </summary>
        public void setState(int newState)
        {
            if (newState == 0)
            {
                state = 0;
                imgNorm.Source = bmiImgNorm_1;
                imgPress.Source = bmiImgPress_1;
                imgOver.Source = bmiImgOver_1;
            }
            else
            {
                state = 1;
                imgNorm.Source = bmiImgNorm_2;
                imgPress.Source = bmiImgPress_2;
                imgOver.Source = bmiImgOver_2;
            }
        }

        private void unpress(bool vis)
        {
            imgPress.Visibility = Visibility.Collapsed;

            if (autoSwitch == true)
            {
                // Toggle: state 0 moves to 1 with the second image set, and state 1 moves back to
                // 0 with the first.
                if (state == 0)
                {
                    if (vis == true)
                        imgOver.Visibility = Visibility.Visible;

                    state = 1;
                    imgNorm.Source = bmiImgNorm_2;
                    imgPress.Source = bmiImgPress_2;
                    imgOver.Source = bmiImgOver_2;
                }
                else
                {
                    if (vis == true)
                        imgOver.Visibility = Visibility.Visible;

                    state = 0;
                    imgNorm.Source = bmiImgNorm_1;
                    imgPress.Source = bmiImgPress_1;
                    imgOver.Source = bmiImgOver_1;
                }
            }

            // Raised after the state flips, so a handler reading state sees the new value.
            if (this.buttonClickedEvent != null)
                buttonClickedEvent(this);


        }

        private void rectEvents_MouseEnter(object sender, MouseEventArgs e)
        {
            imgOver.Visibility = Visibility.Visible;
        }
    }
}
