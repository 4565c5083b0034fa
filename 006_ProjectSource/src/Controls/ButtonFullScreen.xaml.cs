/*
 * A WPF button control whose mouse handlers move it between the MouseOver and Normal visual
 * states, show a pressed image only while the left button is down, and raise
 * buttonFullScreenClickedEvent when the left button is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZalveNor
{
    public partial class ButtonFullScreen : UserControl
    {
        public event buttonFullScreenClicked buttonFullScreenClickedEvent;

        public ButtonFullScreen()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private void rectEvents_MouseEnter(object sender, MouseEventArgs e)
        {
            // Go to ButtonCommon MouseOver
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        /// <summary>
        /// Clearing the pressed image here keeps it from staying visible when the pointer leaves
        /// while the button is held.
        /// </summary>
        private void rectEvents_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reset Visual ButtonCommon
            imgPressed.Opacity = 0;
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void rectEvents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Go to ButtonCommon Pressed
            imgPressed.Opacity = 1;
        }

        private void rectEvents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reset Visual ButtonCommon
            imgPressed.Opacity = 0;
            VisualStateManager.GoToState(this, "Normal", true);

            // Invoke Event buttonFullScreenClicked
            if (buttonFullScreenClickedEvent != null)
            {
                buttonFullScreenClickedEvent(sender, e);
            }
        }
    }
}
