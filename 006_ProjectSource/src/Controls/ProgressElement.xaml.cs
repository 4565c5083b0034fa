/*
 * Shows a progress track with buffered and played fills and a scrubber thumb, all sized as
 * fractions of rectEmpty's width. The thumb's left margin is recomputed from the slider value
 * whenever the value or the track size changes, or on request. Mouse input over rectEventsScrubber
 * is turned into a position fraction (X divided by width). That fraction is reported through the
 * start event on press and on each drag move, and through the end event on release or leave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZalveNor
{
    public delegate void mmPositionStart(object sender, double val);
    public delegate void mmPositionEnd(object sender, double val);
    
    public partial class ProgressElement : UserControl
    {
        public event mmPositionStart mmPositionStartEvent;
        public event mmPositionEnd mmPositionEndEvent;

        /// <summary>
        /// True from a press until release or leave; gates the drag reports in MouseMove.
        /// </summary>
        public bool mmPositionActive;

        public ProgressElement()
        {
            InitializeComponent();

            sldrScrubber.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrScrubber_ValueChanged);
            rectEmpty.SizeChanged += new SizeChangedEventHandler(rectEmpty_SizeChanged);
        }

        void rectEmpty_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Left margin = track width × value + 4; e.g. width 200 and value 0.25 give 54. Keep
            // this formula identical in the value handler and updateSliderButton.
            grdScrubber.Margin = new Thickness((rectEmpty.ActualWidth * sldrScrubber.Value) + 4, 0.0, 0.0, 0.0);
        }

        public void updateSliderButton()
        {
            grdScrubber.Margin = new Thickness((rectEmpty.ActualWidth * sldrScrubber.Value) + 4, 0.0, 0.0, 0.0);
        }

        void sldrScrubber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            grdScrubber.Margin = new Thickness((rectEmpty.ActualWidth * sldrScrubber.Value) + 4, 0.0, 0.0, 0.0); 
        }

        public void setBuffer(double val)
        {
            // val is a fraction of the track; 0.5 on a 200-wide track gives 100. It is not
            // clamped, so values above 1 run past the track.
            rectBuffer.Width = rectEmpty.ActualWidth * val;
        }

        public void setPlay(double val)
        {
            rectPlay.Width = rectEmpty.ActualWidth * val;
        }

        private void rectEventsScrubber_MouseEnter(object sender, MouseEventArgs e)
        {
            DownStroke.Opacity = 0.5;
        }

        private void rectEventsScrubber_MouseLeave(object sender, MouseEventArgs e)
        {
            mmPositionActive = false;

            if (mmPositionEndEvent != null)
                mmPositionEndEvent(this, e.GetPosition(rectEventsScrubber).X / rectEventsScrubber.ActualWidth);

            DownStroke.Opacity = 0;
        }

        private void rectEventsScrubber_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DownStroke.Opacity = 1;
            mmPositionActive = true;

            if (mmPositionStartEvent != null)
                mmPositionStartEvent(this, e.GetPosition(rectEventsScrubber).X / rectEventsScrubber.ActualWidth);
        }

        private void rectEventsScrubber_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DownStroke.Opacity = 0;
            mmPositionActive = false;

            if (mmPositionEndEvent != null)
                mmPositionEndEvent(this, e.GetPosition(rectEventsScrubber).X / rectEventsScrubber.ActualWidth);
        }

        private void rectEventsScrubber_MouseMove(object sender, MouseEventArgs e)
        {
            // Drag positions reuse the start event, so listeners receive repeated start events
            // during a drag and one end event at release or leave.
            if (mmPositionActive && (this.mmPositionStartEvent != null))
                mmPositionStartEvent(this, e.GetPosition(rectEventsScrubber).X / rectEventsScrubber.ActualWidth);
        }
    }
}
