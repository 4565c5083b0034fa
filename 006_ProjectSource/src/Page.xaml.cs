/*
 * Hosts a media player: the constructor turns string settings into the initial state of the media
 * element `me`, the progress bar, the volume control, the preview and logo images and the marker
 * display time, and then wires the event handlers. Two 30 ms dispatcher timers keep the display
 * current. `timerProgress` runs from construction and updates the buffer bar, the marker hide
 * countdown and the position; it also updates the time text while the media is paused or stopped.
 * `timer` runs only while the media is Playing and updates the time text and the scrubber. The
 * flags `scrubbing`, `playAfterScrubbing` and `firstScrubbing` link the progress bar's start and
 * end drag events so that playback resumes after a drag that began during playback. `endReached`
 * forces a pause on state changes until Play is pressed again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace ZalveNor
{
    /// <summary>
    /// Signature of the full-screen button's click event, which is handled by
    /// btnFullScreen_buttonFullScreenClickedEvent.
    /// </summary>
    public delegate void buttonFullScreenClicked(object sender, MouseButtonEventArgs e);


    public partial class Page : UserControl
    {
        /// <summary>
        /// Started when the state becomes Playing and stopped on any other state, but only while
        /// not scrubbing.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Started in the constructor and not stopped anywhere in this class.
        /// </summary>
        DispatcherTimer timerProgress;
        /// <summary>
        /// True between a progress bar start event and the matching end event; while it is set,
        /// state changes and the position updates leave the UI alone.
        /// </summary>
        bool scrubbing = false;
        /// <summary>
        /// Records that the media was playing when the drag began, so the end event calls Play
        /// again.
        /// </summary>
        bool playAfterScrubbing = false;
        /// <summary>
        /// Lets only the first start event of a drag set playAfterScrubbing; the end event resets
        /// it for the next drag.
        /// </summary>
        bool firstScrubbing = true;
        /// <summary>
        /// Set when the media ends and cleared only by pressing Play; while it is set, every state
        /// change calls Pause.
        /// </summary>
        bool endReached = false;
        /// <summary>
        /// Zero means no marker countdown is running; a positive value counts timerProgress ticks
        /// since the marker was shown.
        /// </summary>
        long timeToHide = 0;
        /// <summary>
        /// Seconds a marker stays visible, default 5; timerProgress_Tick converts it to ticks.
        /// </summary>
        long MkTimeView=5;
        /// <summary>
        /// Every setting arrives as a string. "true" and "false" match in any letter case, and any
        /// other value falls back to AutoPlay off and scrubbing disabled.
        /// </summary>
        public Page(string VideoSource, string AutoPlay, string EnableScrubbing, string InitialVolume, string PreviewImage, string LogoImage, string MarkersTimeView)
        {
            InitializeComponent();

            // Nasconde l'indicatore di buffering
            cnvsBuffering.Visibility = Visibility.Collapsed;

            // Manage Events
            me.CurrentStateChanged += new RoutedEventHandler(me_CurrentStateChanged);
            me.MediaEnded += new RoutedEventHandler(me_MediaEnded);
            me.MarkerReached += new TimelineMarkerRoutedEventHandler(me_MarkerReached);
            btnPlay.buttonClickedEvent += new buttonClicked(btnPlay_buttonClickedEvent);
            btnFullScreen.buttonFullScreenClickedEvent += new buttonFullScreenClicked(btnFullScreen_buttonFullScreenClickedEvent);

            // Inizializza il controllo del volume
            volumeControl.setVolume(me.Volume);
            volumeControl.sldrVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);

            // Inizializza le proprietà
            // Source URI
            if(VideoSource.Length>0)
                me.Source = new Uri(VideoSource);
            else
                me.Source = null;
            // AutoPlay
            if (AutoPlay.ToLower() == "true")
                me.AutoPlay = true;
            else if (AutoPlay.ToLower() == "false")
                me.AutoPlay = false;
            else
                me.AutoPlay = false; // DEFAULT
            // EnableScrubbing
            if(EnableScrubbing.ToLower()=="true")
                progressBar.disableScrubbing.Visibility=Visibility.Collapsed;
            else if(EnableScrubbing.ToLower()=="false")
                progressBar.disableScrubbing.Visibility=Visibility.Visible;
            else
                progressBar.disableScrubbing.Visibility = Visibility.Visible;
            // InitialVolume
            double volume = 0;
            // Parsed with the invariant culture, so "0.5" reads the same in every locale; an
            // unparsable value keeps the volume set above.
            if (InitialVolume.Length > 0)
            {
                if (Double.TryParse(InitialVolume, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out volume))
                    volumeControl.setVolume(volume);
            }
            // PreviewImege
            if (PreviewImage.Length > 0)
            {
                // The preview stays visible until playback starts or a drag begins.
                BitmapImage img = new BitmapImage();
                img.UriSource = new Uri(PreviewImage);
                imgPreview.Source = img;
            }
            // LogoImage
            if (LogoImage.Length > 0)
            {
                BitmapImage img = new BitmapImage();
                img.UriSource = new Uri(LogoImage);
                imgLogo.Source = img;
            }
            // ChapterView
            Int64 timeView = 0;

            // Whole seconds only: "8" gives 8 s, while "2.5" fails to parse and keeps the default
            // of 5.
            if (MarkersTimeView.Length > 0)
            {
                if (Int64.TryParse(MarkersTimeView, out timeView))
                    MkTimeView = timeView;
            }

            // Inizializza il Timer
            timer = new DispatcherTimer();
            // The marker countdown in timerProgress_Tick assumes 30 ms ticks.
            timer.Interval = TimeSpan.FromMilliseconds(30);
            timer.Tick += timer_Tick;
            // Inizializza il Timer per la ProgressBar
            timerProgress = new DispatcherTimer();
            timerProgress.Interval = TimeSpan.FromMilliseconds(30);
            timerProgress.Tick += timerProgress_Tick;
            // Avvia il Timer
            timerProgress.Start();

            progressBar.mmPositionStartEvent += new mmPositionStart(progressBar_mmPositionStartEvent);
            progressBar.mmPositionEndEvent += new mmPositionEnd(progressBar_mmPositionEndEvent);
        }

        // EVENTS

        // ProgressBar - END SCRUBBING
                           
        void progressBar_mmPositionEndEvent(object source, double x)
        {
            // Ends a drag: resumes playback only if the drag began while playing, then clears the
            // flags for the next drag.
            try
            {
                firstScrubbing = true;
                if (scrubbing && playAfterScrubbing)
                {
                    txtbDebug.Text += "playAfterScrubbing True ";
                    me.Play();
                }
                scrubbing = false;
                playAfterScrubbing = false;
            }
            catch (Exception e1) {
                txtbDebug.Text = e1.Message.ToString();
            }
        }


        // ProgressBar - START SCRUBBING
        
        void progressBar_mmPositionStartEvent(object source, double x)
        {
            try
            {
                scrubbing = true;
                // The countdown does not advance while scrubbing, so a marker still showing is
                // hidden now rather than left on screen.
                if (timeToHide > 0)
                { // Se non utilizzo questo puo' succedere che resti una box visibile per sempre
                    timeToHide = 0;
                    HideMarker.Begin();
                }

                imgPreview.Visibility = Visibility.Collapsed;

                // Only the first start event of a drag checks the state, so later events, which
                // arrive after the Pause below, cannot lose the earlier answer.
                if (firstScrubbing && me.CurrentState == MediaElementState.Playing)
                {
                    playAfterScrubbing = true;
                    firstScrubbing = false;
                }

                // Pauses before seeking, so the media stays still while the user drags.
                me.Pause();

                // x is a fraction of the duration: x = 0.25 on a 200 s clip seeks to 50 s.
                me.Position = TimeSpan.FromSeconds(me.NaturalDuration.TimeSpan.TotalSeconds * x);
                // Guards against dividing by zero while the duration is unknown; the scrubber is
                // set from the position the element reports after the seek.
                if (me.NaturalDuration.TimeSpan.TotalSeconds > 0)
                    progressBar.sldrScrubber.Value = me.Position.TotalSeconds / me.NaturalDuration.TimeSpan.TotalSeconds;
            }
            catch (Exception e1)
            {
                txtbDebug.Text = e1.Message.ToString();
            }
        }


        //VOLUME - CHANGE
        
        void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            me.Volume = volumeControl.sldrVolume.Value;
        }


        // FULLSCREEN - CLICK

        void btnFullScreen_buttonFullScreenClickedEvent(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }


        // PLAY/PAUSE - BUTTON

        void btnPlay_buttonClickedEvent(object source)
        {
            txtbDebug.Text += "Play Pressed ";
            // State 1 requests playback, and clearing endReached stops me_CurrentStateChanged from
            // pausing again.
            if (btnPlay.state == 1)
            {
                endReached = false;
                txtbDebug.Text += "qui Play";
                me.Play();
            }
            else
            {
                txtbDebug.Text += "qui Pause";
                me.Pause();
            }

            
        }


        // PLAY/PAUSE

        void me_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // After the end, this stops any state change from running the media again until Play
            // is pressed.
            if (endReached)
                me.Pause();

            txtbDebug.Text += " MSC:" + me.CurrentState.ToString();
            try
            {
                // While scrubbing, the buffering indicator, the play button and the timer are left
                // as they are.
                if (!scrubbing)
                {
                    if (me.CurrentState == MediaElementState.Buffering)
                        cnvsBuffering.Visibility = Visibility.Visible;
                    else
                        cnvsBuffering.Visibility = Visibility.Collapsed;

                    if (me.CurrentState == MediaElementState.Playing)
                    {
                        imgPreview.Visibility = Visibility.Collapsed;
                        // Keeps the button in step when playback starts without a click, for
                        // example through AutoPlay.
                        if (btnPlay.state == 0) btnPlay.setState(1);
                        timer.Start();
                    }
                    else
                        timer.Stop();

                    // In pausa risistema il pulsante
                    if (me.CurrentState == MediaElementState.Paused)
                        if (btnPlay.state == 1) 
                            btnPlay.setState(0);
                }

            }
            catch (Exception e1)
            {
                txtbDebug.Text = e1.Message.ToString();
            }
        }

        //  MEDIA - END
        
        void me_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stops and rewinds to zero so the next Play starts from the beginning, and sets the
            // button back to its Play state.
            endReached = true;
            txtbDebug.Text += "Media Ended Reached Autoplay:"+me.AutoPlay.ToString() ;
            me.Stop();
            me.Position = TimeSpan.FromMilliseconds(0);
            btnPlay.setState(0);

        }

        // MARKERS - REACHED

        void me_MarkerReached(object sender, System.Windows.Media.TimelineMarkerRoutedEventArgs e)
        {
            try
            {
                txtbMarkerText.Text = e.Marker.Text;
                // Starts the countdown that timerProgress_Tick advances and ends with HideMarker.
                timeToHide = 1; // Timer
                ShowMarker.Begin();

            }
            catch (Exception e1)
            {
                txtbDebug.Text = e1.Message.ToString();

            }
        }

        // DISPATCHER TIMER FOR PROGRESSBAR - TICK

        void timerProgress_Tick(object sender, EventArgs e)
        {
            // Aggiorna il valore del buffer
            try
            {
                // The buffer bar is updated even during a drag.
                progressBar.setBuffer(me.DownloadProgress);

                if (!scrubbing)
                {

                    // Aggiorna il timer del marker
                    if (timeToHide > 0)
                    {
                        timeToHide = timeToHide + 1;
                        // Se il tempo è trascorso ...
                        if (timeToHide >= MkTimeView * 1000 / 30)
                        {
                            timeToHide = 0;
                            HideMarker.Begin();
                        }
                    }

                    // Aggiorna il valore della barra superiore
                    if (me.NaturalDuration.TimeSpan.TotalSeconds > 0)
                            progressBar.setPlay(me.Position.TotalSeconds / me.NaturalDuration.TimeSpan.TotalSeconds);
                }
            }
            catch (Exception e1)
            {
                txtbDebug.Text = e1.Message.ToString();
            }

            // Aggiorna il timer
            try
            {
                // Covers only Paused and Stopped, because timer_Tick writes the text while
                // Playing.
                if (me.NaturalDuration.TimeSpan.TotalSeconds > 0)
                    if ((me.CurrentState == MediaElementState.Paused) || (me.CurrentState == MediaElementState.Stopped))
                    {
                        // Whole minutes and then seconds: a position of 125.4 s shows "02:05", and
                        // a duration of 3725 s shows "62:05".
                        progressBar.txtbTime.Text = string.Format("{0:00}:{1:00}", (int)me.Position.TotalMinutes, me.Position.Seconds) + " / " + string.Format("{0:00}:{1:00}", (int)me.NaturalDuration.TimeSpan.TotalMinutes,
                                        (int)me.NaturalDuration.TimeSpan.TotalSeconds % 60) + " ";
                    }
            }
            catch (Exception f)
            {
                txtbDebug.Text = f.Message.ToString();
            }
        }

        // DISPATCHER TIMER - TICK
        
        void timer_Tick(object sender, EventArgs e)
        {
            // Aggiorna il timer
            try
            {
                // Runs only while Playing. It also moves the scrubber directly, and the skip
                // during drags comes from the timer being stopped when scrubbing pauses the media.
                if (me.NaturalDuration.TimeSpan.TotalSeconds > 0)
                {
                    progressBar.txtbTime.Text = string.Format("{0:00}:{1:00}", (int)me.Position.TotalMinutes, me.Position.Seconds) + " / " + string.Format("{0:00}:{1:00}", (int)me.NaturalDuration.TimeSpan.TotalMinutes,
                                    (int)me.NaturalDuration.TimeSpan.TotalSeconds % 60) + " ";
                    // Aggiorna il valore della barra superiore
                    progressBar.sldrScrubber.Value = me.Position.TotalSeconds / me.NaturalDuration.TimeSpan.TotalSeconds;

                }
            }
            catch (Exception ee)
            {
                txtbDebug.Text = ee.Message.ToString();
            }
        }
    }
}
